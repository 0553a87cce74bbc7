/*
 * Checks player bans of a track URN. The first unit of work adds four players, three of one client
 * and one of another, and applies adds, a removal and "all but one" bans. None of this is saved
 * explicitly, so each repository call must save its own changes. The second unit of work reads the
 * outcome: repeated adds leave one row per player, and the "except" bans reach only players of the
 * excepted player's own client.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Crm
{
    public class DesignsBannedRepositoryTests
    {
        [Fact]
        public async Task TracksAreBannedReadAndUnbanned()
        {
            var clientId = Guid.NewGuid();
            var p = new[] { clientId, clientId, clientId, Guid.NewGuid() }.Select(x => new player { PlayerID = Guid.NewGuid(), ClientID = x }).ToArray();
            var ids = p.Select(x => x.PlayerID).ToArray();
            string urn = Guid.NewGuid().ToString(), other = Guid.NewGuid().ToString();
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(p);
                IDesignsBannedRepository bans = new DesignsBannedRepository(uow);
                await bans.AddAsync(urn, ids[0]);
                // A repeat of the same ban, and a list that holds ids[0] again, are expected to
                // leave a single row for ids[0].
                await bans.AddAsync(urn, ids[0]);
                await bans.AddAsync(urn, new[] { ids[0], ids[1] });
                await bans.RemoveAsync(urn, new[] { ids[1] });
                // This bans every other player of ids[2]'s client, which puts ids[1] back after
                // its removal.
                await bans.AddExpceptPlayerAsync(urn, ids[2]);
                await bans.AddExpceptPlayerAsync(other, ids[0]);
                await bans.AddExpceptPlayerAsync(other, ids[0]);
            }

            using (var uow = Db.NewUnitOfWork())
            {
                IDesignsBannedRepository bans = new DesignsBannedRepository(uow);
                Assert.Equal(ids[1], bans.Get(urn, ids[1]).PlayerID);
                Assert.Null(bans.Get(urn, ids[2]));
                Assert.Equal(new[] { ids[0], ids[1] }.OrderBy(x => x), bans.GetBans(urn, ids).Select(x => x.PlayerID).OrderBy(x => x));
                // The foreign ids[3] is not banned, and the duplicate call adds no second row.
                Assert.Equal(new[] { ids[1], ids[2] }.OrderBy(x => x), bans.GetBans(other, ids).Select(x => x.PlayerID).OrderBy(x => x));
            }
        }
    }
}
