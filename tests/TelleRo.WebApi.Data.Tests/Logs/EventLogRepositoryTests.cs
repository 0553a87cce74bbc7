/*
 * Two tests of the event log repository. The first seeds three players of one client, one of them
 * inactive, plus a named event source. It stores entries through both add methods, then reads them
 * by player and time window and takes the newest time. It also counts entries per player and
 * builds each active player's download status for one URN. The second test shows that a batch
 * failing midway stores none of its items.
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
    public class EventLogRepositoryTests
    {
        /// <summary>
        /// LoggedUtc holds seconds after this instant; GetMaxLogDate reports LoggedUtc 3000 as
        /// Epoch.AddSeconds(3000).
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1);

        [Fact]
        public async Task StoreAndReadDeviceEventLog()
        {
            var (clientId, urn, p1, p2, off) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            // A fresh source id per run keeps this source row apart from rows left by earlier
            // runs.
            var sourceId = Guid.NewGuid().GetHashCode();
            // Every entry shares the source, code 90210 and the URN as Data; level defaults to 2.
            coreeventlog Log(Guid player, long t, int level = 2) => new coreeventlog
            {
                EventID = Guid.NewGuid(), PlayerID = player, SourceID = sourceId, Code = 90210, Log = level, Level = level, Data = urn.ToString(), LoggedUtc = t
            };

            using var uow = Db.NewUnitOfWork();
            uow.players.AddRange(new[]
            {
                new player { PlayerID = p1, ClientID = clientId, Name = "one", State = true },
                new player { PlayerID = p2, ClientID = clientId, Name = "two", State = true },
                new player { PlayerID = off, ClientID = clientId, Name = "off", State = false }
            });
            uow.coreeventsources.Add(new coreeventsource { SourceID = sourceId, Name = "downloader" });
            // Players and source are saved before the repository reads, since the status and log
            // queries take the player name and source name from these rows.
            await uow.SaveChangesAsync();

            IEventLogRepository logs = new EventLogRepository(uow, NullLogger<EventLogRepository>.Instance);
            var first = Log(p1, 1000);
            await logs.AddAsync(new[] { first, Log(p1, 2000) });
            // first is stored again here, yet p1's log below lists 1000 only once, so an entry
            // with an existing EventID adds no row.
            await logs.AddItemsAsync(new[] { first, Log(p1, 3000, 1), Log(off, 4000) });

            var p1Log = logs.GetEventLog(p1, 0, 5000).OrderBy(x => x.LoggedUtc).ToList();
            Assert.Equal(new long[] { 1000, 2000, 3000 }, p1Log.Select(x => x.LoggedUtc));
            Assert.All(p1Log, x => Assert.Equal(("downloader", 90210, urn.ToString()), (x.EventSource, x.Code, x.Data)));
            // Only the entry at 2000 lies in the 1500 to 2500 window.
            Assert.Equal(new[] { 2000L }, logs.GetEventLog(p1, 1500, 2500).Select(x => x.LoggedUtc));
            Assert.Equal(Epoch.AddSeconds(3000), logs.GetMaxLogDate(p1));
            Assert.Null(logs.GetMaxLogDate(Guid.NewGuid()));

            var counts = await logs.CountDownloadedTracksAsync(new[] { p1, p2, off });
            // p1's three entries count as 2, leaving out the level-1 entry at 3000; p2, with no
            // entries, has no key.
            Assert.Equal(new[] { (off, 1), (p1, 2) }.OrderBy(x => x.Item1), counts.Select(x => (x.Key, x.Value)).OrderBy(x => x.Key));

            var status = await logs.GetTrackDownloadStausByPlayerAsync(clientId, urn);
            Assert.Equal(new[] { p1, p2 }.OrderBy(x => x), status.Keys.OrderBy(x => x));
            // The inactive player is left out. p1's download time is its newest level-2 entry at
            // 2000, and p2 has no download.
            Assert.Equal(("one", true, Epoch.AddSeconds(2000)), (status[p1].PlayerName, status[p1].Downloaded, status[p1].DownloadDateTime));
            Assert.Equal(("two", false, (DateTime?)null), (status[p2].PlayerName, status[p2].Downloaded, status[p2].DownloadDateTime));
            Assert.Empty(await logs.GetTrackDownloadStausByPlayerAsync(Guid.NewGuid(), urn));
        }

        [Fact]
        public async Task FailedBatchIsRolledBack()
        {
            var playerId = Guid.NewGuid();
            using var uow = Db.NewUnitOfWork();
            IEventLogRepository logs = new EventLogRepository(uow, NullLogger<EventLogRepository>.Instance);
            var stored = new coreeventlog { EventID = Guid.NewGuid(), PlayerID = playerId, Log = 1, Level = 1, LoggedUtc = 100 };

            // The null second item throws, and GetMaxLogDate staying null shows that stored was
            // rolled back with it.
            await Assert.ThrowsAsync<NullReferenceException>(() => logs.AddItemsAsync(new[] { stored, null }));
            Assert.Null(logs.GetMaxLogDate(playerId));

            // The same item saves normally afterwards, so the failed batch left nothing behind
            // that blocks it.
            await logs.AddItemsAsync(new[] { stored });
            Assert.Equal(Epoch.AddSeconds(100), logs.GetMaxLogDate(playerId));
        }
    }
}
