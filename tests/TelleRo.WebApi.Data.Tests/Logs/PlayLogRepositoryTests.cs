/*
 * Stores play records for two players through AddItemsAsync, including one for a reel bundle and
 * one for a bundle with no row. It reads them back joined with bundles, as a flat list, as a
 * count, as the newest time and across several players. Played holds seconds since 1970.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Logs
{
    public class PlayLogRepositoryTests
    {
        [Fact]
        public async Task StoreAndReadPlayLog()
        {
            var (p1, p2, unknownBundle) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            var music = new Bundle { BundleID = Guid.NewGuid(), Name = "music", Added = DateTime.UtcNow, Updated = DateTime.UtcNow };
            var reel = new Bundle { BundleID = Guid.NewGuid(), Name = "reel", IsReel = true, Added = DateTime.UtcNow, Updated = DateTime.UtcNow };
            // The URN is built from the time, so every record can be told apart in the list
            // checks.
            coreplaylog Play(Guid player, Guid bundle, long t) => new coreplaylog { PlayerID = player, BundleID = bundle, URN = "urn:" + t, Played = t };

            using var uow = Db.NewUnitOfWork();
            uow.bundles.AddRange(new[] { music, reel });
            await uow.SaveChangesAsync();

            IPlayLogRepository playLogs = new PlayLogRepository(uow, NullLogger<PlayLogRepository>.Instance);
            await playLogs.AddItemsAsync(new[] { Play(p1, music.BundleID, 100), Play(p1, reel.BundleID, 200), Play(p1, unknownBundle, 300), Play(p2, music.BundleID, 400) });
            // Repeating the play at 100 still leaves it listed once below.
            await playLogs.AddItemsAsync(new[] { Play(p1, music.BundleID, 100) });

            var joined = playLogs.GetPlayLog(p1, 0, 1000).ToList().OrderBy(x => x.coreplaylog.Played).ToList();
            Assert.Equal(new long?[] { 100, 200, 300 }, joined.Select(x => x.coreplaylog.Played));
            // The record for the unknown bundle keeps a null bundle instead of being dropped from
            // the join.
            Assert.Equal(new[] { "music", "reel", null }, joined.Select(x => x.bundle?.Name));

            // Starting at 150 keeps the reel and unknown-bundle records and drops the music play
            // at 100.
            var list = playLogs.GetPlayLogList(p1, 150, 1000).OrderBy(x => x.Played).ToList();
            Assert.Equal(new[] { (reel.BundleID, 200L, p1, "urn:200"), (unknownBundle, 300L, p1, "urn:300") }, list.Select(x => (x.BundleId, x.Played, x.PlayerId, x.Urn)));
            // Only two of p1's three records in the window are counted.
            Assert.Equal(2, playLogs.PlayLogCount(p1, 0, 1000));
            Assert.Equal(new DateTime(1970, 1, 1).AddSeconds(300), playLogs.GetMaxLogDate(p1));
            Assert.Null(playLogs.GetMaxLogDate(Guid.NewGuid()));

            // The unknown third player adds nothing; p1 gives 200 and 300, and p2 gives 400.
            var both = playLogs.GetBundlePlayLogByUser(new[] { p1, p2, Guid.NewGuid() }, 150, 1000).ToList();
            Assert.Equal(new long?[] { 200, 300, 400 }, both.Select(x => x.coreplaylog.Played).OrderBy(x => x));
            Assert.Equal(new[] { p1, p1, p2 }, both.OrderBy(x => x.coreplaylog.Played).Select(x => x.coreplaylog.PlayerID));
        }
    }
}
