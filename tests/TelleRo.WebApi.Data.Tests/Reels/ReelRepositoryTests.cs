/*
 * Tests reel storage and the copying of reels to a player. The first test fills a
 * players-by-bundles grid of reels, reads it by bundle and by player, then clears it by bundle, by
 * player and by a list of players. The second test stores a player with one zone layout, a bundle
 * with a 12.5 s design and a stray loop, then copies reels. It traces how the schedule becomes bit
 * masks and seconds, how each reel gets a loop with the same id, and how spots are laid out every
 * five-minute slot the mask allows between start and end. It then covers a late start, a missing
 * design and a missing layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using TelleRo.Cms.Dto.Dal.Adverts;
using TelleRo.Cms.Dto.Dal.Reels;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Reels
{
    public class ReelRepositoryTests
    {
        /// <summary>
        /// Every repository in this file is built with a null logger.
        /// </summary>
        private static IReelRepository Reels(UnitOfWork uow) => new ReelRepository(uow, NullLogger<ReelRepository>.Instance);

        private static reel Reel(Guid playerId, Guid bundleId) => new reel { ReelRecordID = Guid.NewGuid(), PlayerID = playerId, BundleID = bundleId };

        [Fact]
        public async Task ReadAndClearReels()
        {
            var players = new[] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
            var bundles = new[] { Guid.NewGuid(), Guid.NewGuid() };
            using (var uow = Db.NewUnitOfWork())
            {
                // 3 players × 2 bundles gives 6 reel rows.
                await Reels(uow).AddRangeAsync(players.SelectMany(p => bundles.Select(b => Reel(p, b))));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var reels = Reels(uow);
                Assert.Equal(players.OrderBy(x => x), (await reels.GetAsync(bundles[0])).Select(x => x.PlayerID).OrderBy(x => x));
                Assert.Equal(bundles.OrderBy(x => x), (await reels.FindAllForPlayerAsync(players[0])).Select(x => x.BundleID).OrderBy(x => x));
                Assert.Empty(await reels.GetAsync(Guid.NewGuid()));
                // Clearing bundles[1] removes 3 rows, clearing players[0] removes (p0, b0), and
                // the range clear removes (p1, b0). The unknown id in the range matches nothing,
                // so exactly one row is left.
                await reels.ClearByBundleAsync(bundles[1]);
                await reels.ClearByPlayerAsync(players[0]);
                await reels.ClearByPlayerRangeAsync(new List<Guid> { players[1], Guid.NewGuid() });
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var left = uow.reels.Where(x => bundles.Contains(x.BundleID)).ToList();
                Assert.Equal(new[] { (players[2], bundles[0]) }, left.Select(x => (x.PlayerID, x.BundleID)));
            }
        }

        [Fact]
        public async Task CopyReelsRebuildsLoopsAndSpots()
        {
            var srcPlayerId = Guid.NewGuid();
            var playerId = Guid.NewGuid();
            var zoneId = Guid.NewGuid();
            var bundle = new Bundle { BundleID = Guid.NewGuid(), ClientId = Guid.NewGuid(), Name = "reel", IsReel = true, Updated = DateTime.Now, Added = DateTime.Now };
            // A loop in the target player's zone with no reel behind it. The copy is expected to
            // remove it.
            var orphan = new corezoneloop { ZoneLoopID = Guid.NewGuid(), ZoneID = zoneId };
            // Min5 holds minutes within the hour, and WeekDays is indexed from 0, so the first and
            // last days are off.
            var schedule = new DbMixedAdvertSchedule
            {
                DateStart = new DateTime(2026, 1, 1), DateEnd = new DateTime(2026, 2, 1), Min5 = new[] { 0, 30 },
                WeekDays = new[] { false, true, true, true, true, true, false },
                TimeStart = TimeSpan.FromHours(8), TimeEnd = TimeSpan.FromHours(10), PlayOrder = 2
            };
            // Reels made by CreateReel and by CopyReelToPlayer from the same schedule are expected
            // to store identical fields.
            var reels = new List<reel> { ReelRepository.CreateReel(playerId, bundle.BundleID, schedule), ReelRepository.CopyReelToPlayer(schedule, bundle.BundleID, playerId) };
            var reelIds = reels.Select(x => x.ReelRecordID).ToArray();
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.Add(new player { PlayerID = playerId, Registered = DateTime.Now, LastSeen = DateTime.Now });
                uow.corezonelayouts.Add(new corezonelayout { ZoneID = zoneId, PlayerID = playerId, Z = 100, DefaultDurationS = 10 });
                uow.bundles.Add(bundle);
                uow.coredesigns.Add(new CoreDesign { DesignID = Guid.NewGuid(), BundleID = bundle.BundleID, DurationMs = 12500, TrackName = "spot", Added = DateTime.Now });
                uow.corezoneloops.Add(orphan);
                await uow.SaveChangesAsync();
                // The source player has nothing stored. Only the target player's zone, design and
                // loops matter for the copy.
                await Reels(uow).CopyReelsAsync(reels, srcPlayerId, playerId);
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var stored = await Reels(uow).FindAllForPlayerAsync(playerId);
                // Minutes 0 and 30 map to slots 0 and 6, giving mask 1 + 64 = 65. Days 1 to 5 give
                // 2 + 4 + 8 + 16 + 32 = 62. 08:00 and 10:00 become 28800 s and 36000 s.
                Assert.All(stored, x => Assert.Equal((65, 62, 2, 8 * 3600, 10 * 3600), (x.Min5Mask, x.WeekDays, x.PlayOrder, x.StartTimeS, x.EndTimeS)));
                var loops = await new LoopRepository(uow, NullLogger<LoopRepository>.Instance).GetLoopsAsync(reelIds.Append(orphan.ZoneLoopID));
                // Each loop's id equals its reel's id, and asking for the stray loop's id returns
                // nothing.
                Assert.Equal(reelIds.OrderBy(x => x), loops.Select(x => x.ZoneLoopID).OrderBy(x => x));
                // Loops take the player's zone and the reel's dates. The 12500 ms design gives a
                // loop length of 13 s.
                Assert.All(loops, x => Assert.Equal((zoneId, 13, stored.First().Start, stored.First().End), (x.ZoneID, x.LengthS, x.Start, x.End)));
                var spots = await new LoopSpotRepository(uow, Db.Configuration).GetSpotsAsync(reelIds.Select(x => (Guid?)x).ToList());
                // The slots at :00 and :30 from 08:00 give 28800, 30600, 32400 and 34200. 36000
                // (10:00) is the end time and gets no spot.
                Assert.All(reelIds, id => Assert.Equal(new[] { 28800, 30600, 32400, 34200 }, spots.Where(s => s.ZoneLoopID == id).Select(s => s.StartTimeS).OrderBy(x => x)));
                // Each spot is booked under its loop id, lasts the zone's 10 s default, and
                // carries the 13 s design length and the bundle.
                Assert.All(spots, s => Assert.Equal((s.ZoneLoopID.Value, s.StartTimeS + 10, 13, bundle.BundleID), (s.BookingID, s.EndTimeS, s.LengthS.Value, s.BundleID)));
                // Every stored reel points at the saved bundle, so none is reported as not
                // bundled.
                Assert.Empty(await new ReelRepository(uow, NullLogger<ReelRepository>.Instance).GetNotBundledReelsAsync(playerId));

                var late = ReelRepository.CopyReelToPlayer(schedule, bundle.BundleID, playerId);
                (late.StartTimeS, late.EndTimeS) = (9 * 3600 + 20 * 60, 11 * 3600);
                await Reels(uow).CopyReelsAsync(new List<reel> { late }, srcPlayerId, playerId);
                var lateSpots = await new LoopSpotRepository(uow, Db.Configuration).GetSpotsAsync(new List<Guid?> { late.ReelRecordID });
                Assert.Equal(new[] { 34200, 36000, 37800 }, lateSpots.Select(s => s.StartTimeS).OrderBy(x => x));

                var noDesign = ReelRepository.CopyReelToPlayer(schedule, Guid.NewGuid(), playerId);
                var noLayout = ReelRepository.CopyReelToPlayer(schedule, bundle.BundleID, srcPlayerId);
                // A reel whose bundle has no design still gets a loop, but with length 0.
                await Reels(uow).CopyReelsAsync(new List<reel> { noDesign }, srcPlayerId, playerId);
                // The arguments are swapped so that the target is srcPlayerId, which has no zone
                // layout, so no loop is made.
                await Reels(uow).CopyReelsAsync(new List<reel> { noLayout }, playerId, srcPlayerId);
                var loopsNow = await new LoopRepository(uow, NullLogger<LoopRepository>.Instance).GetLoopsAsync(new[] { noDesign.ReelRecordID, noLayout.ReelRecordID });
                Assert.Equal((noDesign.ReelRecordID, 0), (loopsNow.Single().ZoneLoopID, loopsNow.Single().LengthS));
                // Mask 1 over 0..3600 allows only minute 0, so one spot results. An empty design
                // gives that spot no length.
                Assert.Null(Assert.Single(LoopSpotRepository.CreateSpots(new DbReel { Min5Mask = 1, EndTimeS = 3600 }, orphan, new CoreDesign(), 10)).LengthS);
            }
        }
    }
}
