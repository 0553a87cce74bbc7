/*
 * Runs the repositories end to end on one shared UnitOfWork. It registers two players, creates a
 * "lobby" tag for a fresh client id and assigns the tag to both, then prints each player with
 * whether its id appears in the tag map. Last, it creates two schedule templates for that client
 * and lists them. Environment variables are added after the in-memory entry, so a ConnectionString
 * variable takes precedence over it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Configuration;
using TelleRo.Cms.EF.Entities;
using TelleRo.Dto.Dal.ScheduleTemplates;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using TelleRo.WebApi.Data.Repositories.ScheduleTemplates;

// The data layer's start: configuration (key ConnectionString) -> UnitOfWork -> repositories.
var configuration = new ConfigurationBuilder()
    .AddInMemoryCollection(new Dictionary<string, string>
    {
        ["ConnectionString"] = "Server=127.0.0.1;Port=3306;Database=tellero;Uid=tellero;Pwd=tellero"
    })
    .AddEnvironmentVariables()
    .Build();

// Disposed when the program ends, after every repository that shares it has finished.
using var unitOfWork = new UnitOfWork(configuration);
var clientId = Guid.NewGuid();

IPlayersRepository players = new PlayersRepository(
    unitOfWork, new PointTreeRepository(unitOfWork), new UserRepository(unitOfWork), new UpdatesRepository(unitOfWork));
var registered = new List<Guid>();
foreach (var mac in new[] { "00:11:22:33:44:01", "00:11:22:33:44:02" })
{
    var player = await players.AddPlayerAsync(Guid.NewGuid(), "hw-" + mac, mac, "4.2");
    registered.Add(player.PlayerID);
}

ITagsRepository tags = new TagsRepository(unitOfWork);
var lobby = new TagEntity { ClientId = clientId, Name = "lobby" };
await tags.AddAsync(lobby);
// lobby.Id is read only after AddAsync has completed.
await tags.AssignTagsToPlayersAsync(new[] { lobby.Id }, registered.ToArray());

// ToList runs the query once, so the Contains checks below work on an in-memory list of ids.
var tagged = unitOfWork.Get<PlayerTagMap>().Where(m => m.TagId == lobby.Id).Select(m => m.PlayerId).ToList();
foreach (var id in registered)
{
    var player = await players.FindPlayerByIdAsync(id);
    Console.WriteLine($"Player {player.PlayerID}: {player.Name}, API {player.APIVersion}, tagged '{lobby.Name}': {tagged.Contains(id)}");
}

IScheduleTemplateRepository templates = new ScheduleTemplateRepostory(unitOfWork);
foreach (var name in new[] { "Mornings", "Evenings" })
{
    templates.CreateTemplate(new DbScheduleTemplate { Name = name, OwnedByClientId = clientId, CreatedByUserId = Guid.NewGuid() });
}

foreach (var template in templates.GetClientScheduleTemplates(clientId))
{
    Console.WriteLine($"Schedule template {template.Id}: {template.Name}, created {template.CreatedAtUtc:u}");
}
