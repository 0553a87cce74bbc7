using System;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Crm
{
    public class CopyrightRepositoryTests
    {
        [Fact]
        public async Task CopyrightGroupsTypesPlaylistMapAndClients()
        {
            // groups[0] is "g2" with Order 2 and groups[1] is "g1" with Order 1, so ordering by
            // Order reverses the array.
            var groups = new[] { 2, 1 }.Select(x => new copyright_type_groups { Id = Guid.NewGuid(), Title = "g" + x, Order = x }).ToArray();
            // types[0] and types[1] belong to g2 and types[2] to g1; the player uses types[2].
            var types = new[] { groups[0], groups[0], groups[1] }.Select(x => new copyright_types { CopyrightTypeId = Guid.NewGuid(), GroupId = x.Id }).ToArray();
            var player = new player { PlayerID = Guid.NewGuid(), CopyrightType = types[2].CopyrightTypeId };
            var settings = new[] { types[0].CopyrightTypeId, (Guid?)null }
                .Select(x => new bundle_settings { SettingsID = Guid.NewGuid(), BundleID = Guid.NewGuid(), CopyrightType = x }).ToArray();
            var clients = new[] { "a", "b" }.Select(x => new Client { ClientId = Guid.NewGuid(), Name = x }).ToArray();
            using (var uow = Db.NewUnitOfWork())
            {
                // No SaveChangesAsync is called in this block, yet the next unit of work reads
                // these directly added rows back alongside the ones added through the
                // repositories.
                uow.copyright_types.AddRange(types);
                uow.players.Add(player);
                uow.bundle_settings.AddRange(settings);
                await new CopyrightRepository(uow).AddRangeAsync(groups);
                IClientsRepository clientsRepository = new ClientsRepository(uow);
                await clientsRepository.AddRangeAsync(clients);
                // ChangeAsync applies the action to the client with that id and returns true; an
                // unknown id returns false. Disabled is read back as true below.
                Assert.True(await clientsRepository.ChangeAsync(x => x.Disabled = true, clients[1].ClientId));
                Assert.False(await clientsRepository.ChangeAsync(x => x.Disabled = true, Guid.NewGuid()));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                ICopyrightRepository copyright = new CopyrightRepository(uow);
                Assert.Equal("g1", (await copyright.GetCopyrightGroupByCopyrightTypeIdAsync(types[2].CopyrightTypeId)).Title);
                Assert.Null(await copyright.GetCopyrightGroupByCopyrightTypeIdAsync(Guid.NewGuid()));
                var listed = (await copyright.GetCopyrightGroupsAsync()).Where(x => groups.Any(g => g.Id == x.Id));
                // Groups come back ordered by Order, so g1 precedes g2 without any sorting in the
                // test.
                Assert.Equal(new[] { "g1", "g2" }, listed.Select(x => x.Title));
                Assert.Equal(types[2].CopyrightTypeId, await copyright.GetCopyrightTypeForPlayerByPlayerIdAsync(player.PlayerID));
                Assert.Null(await copyright.GetCopyrightTypeForPlayerByPlayerIdAsync(Guid.NewGuid()));
                Assert.Equal(types[0].CopyrightTypeId, await copyright.GetCopyrightTypeForPlaylistByPlaylistIdAsync(settings[0].BundleID));
                var ofGroup = await copyright.GetCopyrightTypeIdByCopyrightTypeGroupIdsAsync(new[] { groups[0].Id });
                // Asking for group g2 yields its two types.
                Assert.Equal(types.Take(2).Select(x => x.CopyrightTypeId).OrderBy(x => x), ofGroup.OrderBy(x => x));
                var map = await copyright.GetPlaylistCopyrightTypeMapAsync(settings.Select(x => x.BundleID));
                Assert.Equal(settings.Select(x => (x.BundleID, x.CopyrightType)).OrderBy(x => x.BundleID), map.Select(x => (x.PlaylistId, x.CopyrightTypeId)).OrderBy(x => x.PlaylistId));

                IClientsRepository clientsRepository = new ClientsRepository(uow);
                Assert.Equal((false, true), ((await clientsRepository.FindAsync(clients[0].ClientId)).Disabled, (await clientsRepository.FindAsync(clients[1].ClientId)).Disabled));
            }
        }
    }
}
