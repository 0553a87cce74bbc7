/*
 * Expands a reel's 5-minute mask into concrete spot rows, one for each set bit in each hour of the
 * reel's time window, and loads stored spots by loop id. The first CreateSpots overload turns a
 * design duration from milliseconds into whole seconds and passes on to the second, which does the
 * expansion. Spots are only built in memory; nothing here adds or saves them.
 */
using TelleRo.Cms.Dto.Dal.Reels;
using TelleRo.Cms.EF.Entities;

using Microsoft.Extensions.Configuration;

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class LoopSpotRepository : BaseRepository<corezoneloopspot>, ILoopSpotRepository
    {
        private readonly IConfiguration _config;

        public LoopSpotRepository(IUnitOfWork uow, IConfiguration config) : base(uow)
        {
            _config = config;
        }

        public static List<corezoneloopspot> CreateSpots(DbReel reel, corezoneloop loop, CoreDesign design, int defaultDurationS)
        {
            var reelRecord = new DbReelRecordData(reel);
            // Rounds up to whole seconds, e.g. 1500 ms gives 2; a design with no duration gives a
            // null length.
            var seconds = design.DurationMs.HasValue ? (int)Math.Ceiling(TimeSpan.FromMilliseconds(design.DurationMs.Value).TotalSeconds) : (int?)null;
            return CreateSpots(reelRecord, loop.ZoneLoopID, seconds, defaultDurationS);
        }

        public static List<corezoneloopspot> CreateSpots(IDbReelRecordData reel, Guid zoneLoopId, int? durationSeconds, int defaultDurationS)
        {
            var records = new List<corezoneloopspot>();
            // Bit 0 stands for minute 0 of each hour, each further bit for the next 5-minute slot,
            // so the 12 loop passes read bits 0 to 11.
            var min5Bit = 0x1;

            var reelStart = TimeSpan.FromSeconds(reel.StartTimeS);

            var hours = TimeSpan.FromHours(Math.Floor(reelStart.TotalHours));
            // Works out to the start of the hour containing the reel start, e.g. StartTimeS 3900
            // (1:05) gives 3600.
            var hourStart = reelStart - reelStart.Subtract(hours);
            for (var secondsOffset = 0; secondsOffset < (60 * 60); secondsOffset += (5 * 60))
            {
                if ((reel.Min5Mask & min5Bit) == min5Bit)
                {
                    var reelTime = hourStart.Add(TimeSpan.FromSeconds(secondsOffset));
                    // A slot earlier than the reel start moves to the next hour: with start 3900,
                    // the minute 0 slot at 3600 becomes 7200.
                    if (reelTime < reelStart) reelTime = reelTime.Add(TimeSpan.FromHours(1));

                    // Repeats the slot every hour until EndTimeS, which is exclusive; a slot at or
                    // after EndTimeS yields no spots.
                    for (var time = (int)reelTime.TotalSeconds; time < reel.EndTimeS; time += (60 * 60))
                    {
                        var spot = new corezoneloopspot
                        {
                            ZoneLoopSpotID = Guid.NewGuid(),
                            ZoneLoopID = zoneLoopId,
                            BookingID = reel.Id,
                            BundleID = reel.BundleId,
                            Start = reel.Start,
                            End = reel.End,
                            StartTimeS = time,
                            EndTimeS = time + defaultDurationS,
                            LengthS = durationSeconds,
                            PlayOrder = reel.PlayOrder,
                            WeekDays = reel.WeekDays
                        };

                        records.Add(spot);
                    }                
                }

                min5Bit <<= 1;
            }

            return records;
        }

        public async Task<IEnumerable<corezoneloopspot>> GetSpotsAsync(List<Guid?> reelIds)
        {
            // Filters with a list of nullable ids against ZoneLoopID and returns the matching
            // spots.
            return await GetRepositoryQueryable<corezoneloopspot>().Where(s => reelIds.Contains(s.ZoneLoopID)).ToListAsync();
        }
    }
}
