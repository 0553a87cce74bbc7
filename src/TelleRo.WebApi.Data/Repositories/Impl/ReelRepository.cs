/*
 * Stores and removes reel rows for players and bundles, and keeps each player's core zone loops
 * and their spots in step with those reels. Two identical helpers build new reels from an advert
 * schedule row. Copying reels to a player adds them, deletes that player's loops whose ID matches
 * none of its reels, and then, for every reel still without a loop, creates a loop in the player's
 * reel zone and rebuilds its spots. Queries go through the base repository's queryables and the
 * shared AppContext, which also collects removals and additions before each SaveChangesAsync.
 */
using TelleRo.Cms.EF.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using TelleRo.Cms.Dto.Dal.Reels;
using TelleRo.Cms.Dto.Dal.Adverts;
using TelleRo.Cms.Core.Extensions;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using System.Diagnostics;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class ReelRepository : BaseRepository<reel>, IReelRepository
    {
        readonly AppContext _context;
        readonly ILogger<ReelRepository> _log;
        public ReelRepository(IUnitOfWork uow, ILogger<ReelRepository> logger) : base(uow)
        {
            // The unit of work is used directly as the EF context for raw SQL, entity sets and
            // saves; the as cast yields null when the unit of work is not an AppContext.
            _context = uow as AppContext;
            _log = logger;
        }

        /// <summary>
        /// Builds an unsaved reel with a fresh record ID: dates go through ToTimeT, Min5 and
        /// WeekDays become masks, and times of day become whole seconds, so a TimeStart of 08:30:00
        /// gives 30600, with fractions dropped by the cast. Each .Value throws
        /// InvalidOperationException when its nullable source is null.
        /// </summary>
        public static reel CopyReelToPlayer(DbMixedAdvertSchedule reelSrc, Guid bundleId, Guid playerId)
        {
            return new reel
            {
                ReelRecordID = Guid.NewGuid(),
                PlayerID = playerId,
                BundleID = bundleId,
                Start = reelSrc.DateStart.ToTimeT().Value,
                End = reelSrc.DateEnd.ToTimeT().Value,
                Min5Mask = reelSrc.Min5.ToMin5Mask(),
                WeekDays = reelSrc.WeekDays.ToDayOfWeeks().ToDaysOfWeekMask(),
                StartTimeS = (int)reelSrc.TimeStart.Value.TotalSeconds,
                EndTimeS = (int)reelSrc.TimeEnd.Value.TotalSeconds,
                PlayOrder = reelSrc.PlayOrder.Value
            };
        }

        /// <summary>
        /// Same mapping as CopyReelToPlayer with the arguments in another order; a change to one
        /// mapping must be made in both to keep them equal.
        /// </summary>
        public static reel CreateReel(Guid playerId, Guid bundleId, DbMixedAdvertSchedule reelModel)
        {
            return new reel
            {
                ReelRecordID = Guid.NewGuid(),
                PlayerID = playerId,
                BundleID = bundleId,
                Start = reelModel.DateStart.ToTimeT().Value,
                End = reelModel.DateEnd.ToTimeT().Value,
                Min5Mask = reelModel.Min5.ToMin5Mask(),
                WeekDays = reelModel.WeekDays.ToDayOfWeeks().ToDaysOfWeekMask(),
                StartTimeS = (int)reelModel.TimeStart.Value.TotalSeconds,
                EndTimeS = (int)reelModel.TimeEnd.Value.TotalSeconds,
                PlayOrder = reelModel.PlayOrder.Value
            };
        }

        /// <summary>
        /// Each Clear method hands a predicate to the base RemoveRangeAsync, removing reels by
        /// bundle, by player, or by any player in the given list.
        /// </summary>
        public async Task ClearByBundleAsync(Guid bundleId)
        {
            await RemoveRangeAsync(r => r.BundleID == bundleId);
        }
        public async Task ClearByPlayerAsync(Guid playerId)
        {
            await RemoveRangeAsync(r => r.PlayerID == playerId);
        }
        public async Task ClearByPlayerRangeAsync(List<Guid> playerIds)
        {
            await RemoveRangeAsync(r => playerIds.Contains(r.PlayerID));
        }

        /// <summary>
        /// Deletes the player's orphaned loops: loops in zones laid out for this player whose
        /// ZoneLoopID equals no ReelRecordID among the player's reels. Loops are matched to reels
        /// by this shared ID, as the lookup in UpdateSpotsAsync shows.
        /// </summary>
        async Task DeleteLoopsNotBindedToReelsAsync(Guid playerId)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Restart();
            _log.LogDebug($"Start: removing corezoneloops that is not binded to reels, playerId={playerId}");

            // ZONE LOOPS (CORE AND ADVIEWERS) CLEARING
            var reels = GetRepositoryQueryable<reel>();
            // This is one query: the join limits loops to zones in this player's layout, and the
            // reels subquery is composed into the same SQL rather than run on its own. A zone
            // listed in several layout rows can yield an ID more than once, which the Contains
            // below tolerates.
            var missingLoopIds = await GetRepositoryQueryable<corezoneloop>()
                .Join(GetRepositoryQueryable<corezonelayout>(), czl => czl.ZoneID, czly => czly.ZoneID, (czl, czly) => new { czl, czly })
                .Where(to => to.czly.PlayerID == playerId && !(reels.Where(r => r.PlayerID == playerId).Select(r => r.ReelRecordID).Contains(to.czl.ZoneLoopID)))
                .Select(to => to.czl.ZoneLoopID)
                .ToListAsync();

            _log.LogDebug($"Found: {missingLoopIds.Count} corezoneloops that was not binded to reels, playerId={playerId}");
            if (missingLoopIds.Count > 0)
            {
                // The loops are loaded, synchronously, so the context tracks the instances that
                // RemoveRange then marks for deletion.
                var loops = GetRepositoryQueryable<corezoneloop>().Where(l => missingLoopIds.Contains(l.ZoneLoopID)).ToList();

                _context.corezoneloops.RemoveRange(loops);
                // Saved at once, so the deletions are in the database before later raw SQL queries
                // read loops.
                await _context.SaveChangesAsync();
            }
            stopwatch.Stop();
            _log.LogDebug($"Done: removing zone loops that is not binded to reels. playerId={playerId}, elapsed {stopwatch.ElapsedMilliseconds} ms");
        }
        /// <summary>
        /// After the reels are added, loops on the destination that match none of its reels are
        /// deleted. Then each destination reel without a loop is given one, with spots, through
        /// UpdateSpotsAsync. srcPlayerId appears only in log messages.
        /// </summary>
        public async Task CopyReelsAsync(List<reel> reelsToAdd, Guid srcPlayerId, Guid dstPlayerId)
        {
            var stopwatch = new Stopwatch();

            stopwatch.Restart();
            _log.LogDebug($"Starting copy {reelsToAdd.Count} reels from player {srcPlayerId} to player {dstPlayerId}");
            await AddRangeAsync(reelsToAdd);
            stopwatch.Stop();
            _log.LogDebug($"Copying reels from player {srcPlayerId} to {dstPlayerId} done, elapsed {stopwatch.ElapsedMilliseconds} ms");


            await DeleteLoopsNotBindedToReelsAsync(dstPlayerId);

            // UPDATE SPOTS
            var dstPlayerReels = await GetNotBundledReelsAsync(dstPlayerId);
            // Each UpdateSpotsAsync call saves on its own, so a failure part way leaves earlier
            // reels with loops and later ones without.
            foreach(var reel in dstPlayerReels)
            {
                await UpdateSpotsAsync(reel);
            }            
        }
        public async Task<IEnumerable<reel>> FindAllForPlayerAsync(Guid playerId)
        {
            return await _context.reels.Where(r => r.PlayerID == playerId).ToListAsync();
        }
        public async Task<IEnumerable<reel>> GetAsync(Guid bundleId)
        {
            return await _context.reels.Where(r => r.BundleID == bundleId).ToListAsync();
        }

        /// <summary>
        /// Raw MySQL query for the player's reels whose ReelRecordID is used by no loop in the
        /// player's layout zones. Bundle name and archived flag come from Bundles. Design track
        /// names and URNs are joined with GROUP_CONCAT, durations are summed and the highest
        /// BundleOrder is kept. A reel without a bundle or designs still appears, with null
        /// columns. Rows sort by bundle name, then BundleOrder.
        /// </summary>
        public Task<List<DbReelRecordData>> GetNotBundledReelsAsync(Guid playerId)
        {
            // The subquery's WHERE on CoreZoneLayout.PlayerID drops loops that have no layout row,
            // so its LEFT JOIN behaves like an inner join.
            return _context.Database.SqlQuery<DbReelRecordData>(@"SELECT ReelRecordID as Id, Reels.PlayerID, Reels.BundleID as BundleID, Name, Start, End, StartTimeS, EndTimeS, WeekDays, PlayOrder, Min5Mask, Bundles.Archived, 
                                                                GROUP_CONCAT(CoreDesigns.TrackName) as TrackName, 
                                                                GROUP_CONCAT(CoreDesigns.URN) as URN, 
                                                                SUM(CoreDesigns.DurationMs) as DurationMs 
                                                                , MAX(CoreDesigns.BundleOrder) as BundleOrder 
                                                                FROM Reels LEFT JOIN Bundles ON Reels.BundleID = Bundles.BundleID 
                                                                LEFT JOIN CoreDesigns ON CoreDesigns.BundleID = Bundles.BundleID 
                                                                WHERE Reels.PlayerID=@PlayerID AND ReelRecordID not in (   
	                                                                                                                SELECT DISTINCT ZoneLoopID  
	                                                                                                                FROM CoreZoneLoops  
	                                                                                                                LEFT JOIN CoreZoneLayout ON CoreZoneLayout.ZoneID = CoreZoneLoops.ZoneID
	                                                                                                                WHERE CoreZoneLayout.PlayerID=@PlayerID 
                                                                                                                    ) 
                                                                GROUP BY Reels.ReelRecordID, Bundles.BundleID, Reels.PlayerID 
                                                                ORDER BY Bundles.Name, BundleOrder ",
                                            new MySql.Data.MySqlClient.MySqlParameter("PlayerID", playerId)).ToListAsync();
        }


        /// <summary>
        /// Creates or refreshes the loop for one reel in the player's reel zone and replaces all of
        /// its spots, committing both in one SaveChangesAsync. Returns without changes when the
        /// player has no layout row with Z equal to 100.
        /// </summary>
        async Task UpdateSpotsAsync(DbReelRecordData reelRecord)
        {
            _log.LogDebug($"Updating spots for reelRecord {reelRecord.Id} (Name ={reelRecord.Name}, URN={reelRecord.URN}, BundleId={reelRecord.BundleId}, Start={reelRecord.Start}, End={reelRecord.End}, StartTimeS={reelRecord.StartTimeS}, EndTimeS={reelRecord.EndTimeS})");

            // SPOT UPDATE
            // BEGIN:FIND DESIGN DURATION
            var reelDesign = await GetRepositoryQueryable<CoreDesign>().FirstOrDefaultAsync(d => d.BundleID == reelRecord.BundleId);

            _log.LogDebug($"ReelRecord {reelRecord.Id} designs is {reelDesign?.DesignID} (TrackName={reelDesign?.TrackName}, URN={reelDesign?.URN})");

            // The duration comes from the first matching design's DurationMs, not the summed
            // DurationMs on reelRecord; no design or a null duration gives 0. Partial seconds
            // round up, so 12,300 ms gives 12.3 s and durationS 13.
            var ms = reelDesign?.DurationMs;
            var ts = TimeSpan.FromMilliseconds(ms ?? 0);
            var durationS = (int)Math.Ceiling(ts.TotalSeconds);


            // END:FIND DESIGN DURATION


            // BEGIN:FIND PLAYER DATA
            var playerData = await (from player in GetRepositoryQueryable<player>()
                                    join czly in GetRepositoryQueryable<corezonelayout>() on player.PlayerID equals czly.PlayerID
                                    where player.PlayerID == reelRecord.PlayerId && czly.Z == 100
                                    select new
                                    {
                                        ZoneReelId = czly.ZoneID,
                                        DefaultDurationS = czly.DefaultDurationS
                                    }).FirstOrDefaultAsync();
            _log.LogDebug($"Player data for ReelRecord {reelRecord.Id} is ZoneReelId={playerData?.ZoneReelId} DefaultDurationS={playerData?.DefaultDurationS}");
            if (playerData == null) return; // no reel zone on the player: nothing to bind a loop to
            // END:FIND PLAYER DATA


            // BEGIN:FIND LOOP BY ZONE AND REEL_ID --> IN CASE OF NOT FOUND CREATE NEW

            bool create = false;
            // The lookup is by the reel's ID alone and is not limited to the player's zone; reels
            // passed in from GetNotBundledReelsAsync have no loop in the player's zones.
            corezoneloop loop = await GetRepositoryQueryable<corezoneloop>().FirstOrDefaultAsync(l => l.ZoneLoopID == reelRecord.Id);
            if(loop == null)
            {
                create = true; // create new here and add to entity set below (need for setting spots)
                // The new loop is bound to the player's reel zone and carries the reel's dates and
                // the rounded duration.
                loop = LoopRepository.CreateZoneLoop(playerData.ZoneReelId, reelRecord.Id, reelRecord.Start, reelRecord.End, durationS); // replica reel record
                _log.LogDebug($"Existing corezoneloop for reelRecord {reelRecord.Id} not found, creating new one with ZoneLoopID={loop.ZoneLoopID}");
            }
            else
            {
                _log.LogDebug($"Found existing corezoneloop for reelRecord {reelRecord.Id}: ZoneLoopID={loop.ZoneLoopID}");
            }
            // END:FIND LOOP BY ZONE AND REEL_ID

            loop.Start = reelRecord.Start; // always refresh
            loop.End = reelRecord.End; // always refresh
            loop.LengthS = durationS;  // always refresh
            // Only a new loop is added to the set. An existing one is already tracked from the
            // query, so its refreshed fields are saved without Add.
            if (create)
            {
                // existing loop has attached spots
                _context.corezoneloops.Add(loop);                
            }

            // BEGIN:CREATE LOOP SPOTS
            // remove all spots for loop
            _context.corezoneloopspots.RemoveRange(GetRepositoryQueryable<corezoneloopspot>().Where(czls => czls.ZoneLoopID == loop.ZoneLoopID));

            // Removal of the old spots is queued before the new ones are built, and both go out in
            // the final save; for a new loop the removal query finds nothing. Spot building gets
            // the reel data, the loop ID, the design duration in seconds and the zone's
            // DefaultDurationS.
            var spots = LoopSpotRepository.CreateSpots(reelRecord, loop.ZoneLoopID, durationS, playerData.DefaultDurationS);
            // replica loop for zone, binding to zonereelId
            _context.corezoneloopspots.AddRange(spots);
            // END:CREATE LOOP SPOTS

            await _context.SaveChangesAsync();
        }
    }
}
