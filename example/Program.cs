using System;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using TelleRo.Dto.Dal.ScheduleTemplates;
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

using var unitOfWork = new UnitOfWork(configuration);
var clientId = Guid.NewGuid();

IScheduleTemplateRepository templates = new ScheduleTemplateRepostory(unitOfWork);
foreach (var name in new[] { "Mornings", "Evenings" })
{
    templates.CreateTemplate(new DbScheduleTemplate { Name = name, OwnedByClientId = clientId, CreatedByUserId = Guid.NewGuid() });
}

foreach (var template in templates.GetClientScheduleTemplates(clientId))
{
    Console.WriteLine($"Schedule template {template.Id}: {template.Name}, created {template.CreatedAtUtc:u}");
}
