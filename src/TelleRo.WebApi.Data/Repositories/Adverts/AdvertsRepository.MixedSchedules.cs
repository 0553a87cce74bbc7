/*
 * Collects every advert schedule that applies to one playlist on one player and returns them
 * together as one flat array of DbMixedAdvertSchedule. It reads five sources one after another on
 * the shared _context: reels, event schedules, minute-interval schedules, track-interval schedules
 * and exact-time schedules. Each source is queried into an anonymous type and read with
 * ToArrayAsync, and only then mapped in memory, so the database query stays simple. The mapping
 * Selects are deferred and run only when the final ToArray walks the concatenation.
 */
using TelleRo.Cms.Dto.Dal.Adverts;
using TelleRo.Cms.EF.Entities.AdvertSchedules;
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories.Adverts {
    public partial class AdvertsRepository {
        /// <summary>
        /// Both ids filter every query, so the result holds only rows matching this playlist and
        /// player. If no source has a match, the result is an empty array rather than null. The
        /// array is not sorted: rows keep source order, reels first and exact-time schedules last.
        /// </summary>
        public async Task<DbMixedAdvertSchedule[]> GetMixedAdvertSchedulesAsync(Guid advertPlaylistId, Guid playerId) {
            // Reels carry PlayerID directly, so no join is needed. Start and End are read through
            // .Value into DateStart and DateEnd. Priority is fixed at 0 and ScheduleId is left
            // unset. The one-element player array is built after materialisation, because it is
            // created in the in-memory Select.
            var reels = (await _context.reels
                .Where(r => r.BundleID == advertPlaylistId && r.PlayerID == playerId)
                .Select(r => new {
                    DateEnd = r.End.Value,
                    DateStart = r.Start.Value,
                    Min5 = r.Min5Mask,
                    PlaylistId = advertPlaylistId,
                    PlayOrder = r.PlayOrder,
                    TimeEnd = r.EndTimeS,
                    TimeStart = r.StartTimeS,
                    WeekDays = r.WeekDays,
                    PlayerIds = playerId
                })
                .ToArrayAsync())
                .Select(x => new DbMixedAdvertSchedule {
                    ScheduleDateEnd = x.DateEnd,
                    ScheduleDateStart = x.DateStart,
                    ScheduleMin5 = x.Min5,
                    SchedulePriority = 0,
                    SchedulePlaylistId = x.PlaylistId,
                    SchedulePlayOrder = x.PlayOrder,
                    ScheduleTimeEnd = x.TimeEnd,
                    ScheduleTimeStart = x.TimeStart,
                    ScheduleWeekDaysStr = x.WeekDays,
                    SchedulePlayerIds = new [] { x.PlayerIds }
                });
            // Event schedules reach the player through AdvertEventPlayerMaps, joined on
            // ScheduleId. The date, time, mask, order and weekday fields are filled with fixed
            // values: empty strings, TimeSpan.Zero, and DateTime.Now for both dates. Because the
            // Select is deferred, DateTime.Now is read while the final ToArray runs, separately
            // for each row. SchedulePlaylistId takes the parameter, which equals the row value
            // because of the filter.
            var eventSchedules = (await _context.AdvertEventSchedules
                .Join(_context.AdvertEventPlayerMaps,
                    e  => e.ScheduleId,
                    em => em.ScheduleId,
                    (e, em) => new { e, em })
                .Where(q => q.e.PlaylistId == advertPlaylistId && q.em.PlayerId == playerId)
                .Select(q => new {
                    Event = q.e.EventId,
                    SuppressAds = q.e.SuppressAds,
                    Id = q.e.ScheduleId,
                    SchedulePlaylistId = q.e.PlaylistId
                })
                .ToArrayAsync())
                .Select(x => new DbMixedAdvertSchedule {
                    EventId = x.Event,
                    EventSuppressAds = x.SuppressAds,
                    ScheduleId = x.Id,
                    MinutesIsExact = true,
                    MinutesOffsets = new int[0],
                    SchedulePlaylistId = advertPlaylistId,
                    SchedulePlayerIds = new[] { playerId },
                    ScheduleDateEnd = DateTime.Now,
                    ScheduleDateStart = DateTime.Now,
                    ScheduleMin5 = string.Empty,
                    SchedulePlayOrder = string.Empty,
                    SchedulePriority = 0,
                    ScheduleTimeEnd = TimeSpan.Zero,
                    ScheduleTimeStart = TimeSpan.Zero,
                    ScheduleWeekDaysStr = string.Empty
                });
            // Minute-interval schedules are joined with their player map in the same way.
            // IntervalMinutes becomes MinutesInterval, with MinutesIsExact false and no offsets.
            // SchedulePlayerIds and SchedulePlayOrder are not assigned here, so they keep whatever
            // DbMixedAdvertSchedule gives them by default.
            var intervalMinutesSchedules = (await _context.AdvertIntervalMinutesSchedules
                .Join(_context.AdvertIntervalMinutesPlayerMaps,
                    imin => imin.ScheduleId,
                    map => map.ScheduleId,
                    (imin, map) => new { imin, map })
                .Where(q => q.imin.PlaylistId == advertPlaylistId &&
                    q.map.PlayerId == playerId)
                .Select(q => new {
                    Id = q.imin.ScheduleId,
                    Every = q.imin.IntervalMinutes,
                    PlaylistId = q.imin.PlaylistId,
                    Priority = q.imin.Priority,
                    DateEnd = q.imin.DateEnd,
                    DateStart = q.imin.DateStart,
                    TimeEnd = q.imin.TimeEnd,
                    TimeStart = q.imin.TimeStart,
                    WeekDays = q.imin.WeekDaysStr
                })
                .ToArrayAsync())
                .Select(x => new DbMixedAdvertSchedule {
                    ScheduleId = x.Id,
                    MinutesInterval = x.Every,
                    MinutesIsExact = false,
                    MinutesOffsets = new int[0],
                    SchedulePlaylistId = x.PlaylistId,
                    SchedulePriority = x.Priority,
                    ScheduleDateEnd = x.DateEnd,
                    ScheduleDateStart = x.DateStart,
                    ScheduleMin5 = string.Empty,
                    ScheduleTimeEnd = x.TimeEnd,
                    ScheduleTimeStart = x.TimeStart,
                    ScheduleWeekDaysStr = x.WeekDays
                });
            // This mirrors the minute-interval query but fills the Tracks fields instead.
            // IntervalTracks becomes TracksInterval, with TracksIsExact false and empty
            // TracksOffsets. The Minutes fields and SchedulePlayerIds stay at their defaults.
            var intervalTracksSchedules = (await _context.AdvertIntervalTracksSchedules
                .Join(_context.AdvertIntervalTracksSchedulePlayerMaps,
                    itrack => itrack.ScheduleId,
                    map => map.ScheduleId,
                    (itrack, map) => new { itrack, map })
                .Where(q => q.itrack.PlaylistId == advertPlaylistId &&
                    q.map.PlayerId == playerId)
                .Select(q => new {
                    Id = q.itrack.ScheduleId,
                    Every = q.itrack.IntervalTracks,
                    PlaylistId = q.itrack.PlaylistId,
                    Priority = q.itrack.Priority,
                    DateEnd = q.itrack.DateEnd,
                    DateStart = q.itrack.DateStart,
                    TimeEnd = q.itrack.TimeEnd,
                    TimeStart = q.itrack.TimeStart,
                    WeekDays = q.itrack.WeekDaysStr
                })
                .ToArrayAsync())
                .Select(x => new DbMixedAdvertSchedule {
                    ScheduleId = x.Id,
                    TracksInterval = x.Every,
                    TracksIsExact = false,
                    TracksOffsets = new int[0],
                    SchedulePlaylistId = x.PlaylistId,
                    SchedulePriority = x.Priority,
                    ScheduleDateEnd = x.DateEnd,
                    ScheduleDateStart = x.DateStart,
                    ScheduleMin5 = string.Empty,
                    ScheduleTimeEnd = x.TimeEnd,
                    ScheduleTimeStart = x.TimeStart,
                    ScheduleWeekDaysStr = x.WeekDays
                });
            // For exact-time schedules, TimesAtStr is split on ';' into MinutesOffsets. Any piece
            // that int.TryParse rejects becomes -1 and is filtered out. Because the filter keeps
            // only values above -1, parsed negatives are dropped as well. The rest is sorted
            // largest first. For example, "30;5;;x;15" yields [30, 15, 5]. A null or empty string
            // gives an empty array. MinutesIsExact is true and MinutesInterval is 0.
            var exactTimeSchedules = (await _context.AdvertExactTimeSchedules
                .Join(_context.AdvertExactTimeSchedulePlayerMaps,
                    etime => etime.ScheduleId,
                    map => map.ScheduleId,
                    (etime, map) => new { etime, map })
                .Where(q => q.etime.PlaylistId == advertPlaylistId &&
                    q.map.PlayerId == playerId)
                .Select(q => new {
                    Id = q.etime.ScheduleId,
                    PlaylistId = q.etime.PlaylistId,
                    Priority = q.etime.Priority,
                    DateEnd = q.etime.DateEnd,
                    DateStart = q.etime.DateStart,
                    WeekDays = q.etime.WeekDaysStr,
                    TimesAt = q.etime.TimesAtStr
                })
                .ToArrayAsync())
                .Select(x => new DbMixedAdvertSchedule {
                    ScheduleId = x.Id,
                    SchedulePlaylistId = x.PlaylistId,
                    SchedulePriority = x.Priority,
                    ScheduleDateEnd = x.DateEnd,
                    ScheduleDateStart = x.DateStart,
                    ScheduleWeekDaysStr = x.WeekDays,
                    ScheduleMin5 = string.Empty,
                    ScheduleTimeEnd = TimeSpan.Zero,
                    ScheduleTimeStart = TimeSpan.Zero,
                    MinutesIsExact = true,
                    MinutesInterval = 0,
                    MinutesOffsets = String.IsNullOrEmpty(x.TimesAt) ? new int[0] :
                        x.TimesAt.Split(';').Select(y => (int.TryParse(y, out int z) ? z : -1))
                                .Where(y => y > -1).OrderByDescending(q => q).ToArray()
                });
            // Concat keeps source order. ToArray here runs all five deferred in-memory mappings,
            // after every awaited query has already finished.
            return
                reels.Concat(eventSchedules).Concat(intervalMinutesSchedules).Concat(intervalTracksSchedules).Concat(exactTimeSchedules)
                .ToArray();
        }
    }
}
