/*
 * Gathers every schedule attached to one advert playlist into a single DbMixedAdvertSchedule
 * array. Regular schedules come from reel rows grouped by identical timing fields. The four other
 * kinds (event, interval-minutes, interval-tracks and exact-time) each load their own rows and
 * pass each row, with readPlayerIds, to a per-kind build helper. The output order is regular,
 * event, interval-minutes, interval-tracks, then exact-time.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Dto.Dal.Adverts;
using TelleRo.Cms.Core.Extensions;

namespace TelleRo.WebApi.Data.Repositories.Adverts
{
    public partial class AdvertsRepository
    {
        public async Task<DbMixedAdvertSchedule[]> GetAdvertSchedules(
            Guid advertPlaylistId,
            bool readPlayerIds)
        {
            // Rows for different players that share every grouped field collapse into one
            // schedule. For example, two reels for players A and B with the same dates, times,
            // mask, order and weekdays form one group whose PlayerIds are A and B.
            var regularSchedulesGrouped = await _context.reels.Where(r => r.BundleID == advertPlaylistId)
                .GroupBy(r => new
                {
                    r.End,
                    r.Start,
                    r.Min5Mask,
                    r.BundleID,
                    r.PlayOrder,
                    r.EndTimeS,
                    r.StartTimeS,
                    r.WeekDays,
                }, r => r.PlayerID)
                .Select(rg => new
                {
                    rg.Key.End,
                    rg.Key.Start,
                    rg.Key.Min5Mask,
                    rg.Key.BundleID,
                    rg.Key.PlayOrder,
                    rg.Key.EndTimeS,
                    rg.Key.StartTimeS,
                    rg.Key.WeekDays,
                    PlayerIds = rg.Select(x => x),
                }).ToArrayAsync();


            // Each group is mapped in memory. Start and End become dates, the seconds fields
            // become times of day, Min5Mask and WeekDays are expanded, and ScheduleType is set to
            // regular. PlayerIds is filled here whatever readPlayerIds says.
            var regularSchedules = regularSchedulesGrouped.Select(x => new DbMixedAdvertSchedule
            {
                DateEnd = x.End.ToDateTime(),
                DateStart = x.Start.ToDateTime(),
                Min5 = x.Min5Mask.ToMin5Collection().ToArray(),
                PlaylistId = x.BundleID,
                ScheduleType = "regular",
                TimeEnd = TimeSpan.FromSeconds(x.EndTimeS),
                TimeStart = TimeSpan.FromSeconds(x.StartTimeS),
                PlayOrder = x.PlayOrder,
                WeekDays = x.WeekDays.ToWeekDaysBoolArray(),
                PlayerIds = x.PlayerIds.ToArray(),
            });

            // Only four columns are fetched. Because Select is deferred, no helper runs until the
            // final ToArray enumerates this sequence.
            var eventSchedules = (await _context.AdvertEventSchedules.Where(e => e.PlaylistId == advertPlaylistId)
                .Select(e => new { @event = e.EventId, suppressAds = e.SuppressAds, id = e.Id, playlistId = e.PlaylistId })
                .ToArrayAsync())
                .Select(x => BuildEventAdvertScheduleAsync((x.@event, x.suppressAds, x.id, x.playlistId), readPlayerIds));

            // Reading Result blocks on each helper task in turn, so event schedules are built one
            // at a time.
            var allEventSchedules = eventSchedules.Select(x => x.Result);
            // Time-of-day columns hold seconds and are converted with TimeSpan.FromSeconds before
            // the helper call; for example, 5400 becomes 01:30:00.
            var intervalMinutesSchedules = (await _context.AdvertIntervalMinutesSchedules
                .Where(imin => imin.PlaylistId == advertPlaylistId)
                .Select(imin => new { id = imin.Id, every = imin.IntervalMinutes, playlistId = imin.PlaylistId, priority = imin.PlayOrder, dateEnd = imin.DateEnd, dateStart = imin.DateStart, timeEnd = imin.TimeEnd, timeStart = imin.TimeStart, weekDays = imin.WeekDays })
                .ToArrayAsync()).Select(x => BuildIntervalMinutesAdvertScheduleAsync((x.id, x.every, x.playlistId, x.priority, x.dateStart.ToDateTime(), x.dateEnd.ToDateTime(), TimeSpan.FromSeconds(x.timeStart), TimeSpan.FromSeconds(x.timeEnd), x.weekDays), readPlayerIds));
            var intervalTracksSchedules = (await _context.AdvertIntervalTracksSchedules
                .Where(itrack => itrack.PlaylistId == advertPlaylistId)
                .Select(itrack => new { id = itrack.Id, every = itrack.IntervalTracks, playlistId = itrack.PlaylistId, priority = itrack.PlayOrder, dateEnd = itrack.DateEnd, dateStart = itrack.DateStart, timeEnd = itrack.TimeEnd, timeStart = itrack.TimeStart, weekDays = itrack.WeekDays })
                .ToArrayAsync()).Select(x => BuildIntervalTracksAdvertScheduleAsync((x.id, x.every, x.playlistId, x.priority, x.dateStart.ToDateTime(), x.dateEnd.ToDateTime(), TimeSpan.FromSeconds(x.timeStart), TimeSpan.FromSeconds(x.timeEnd), x.weekDays), readPlayerIds));
            var timeSchedules = (await _context.AdvertExactTimeSchedules
                .Where(etime => etime.PlaylistId == advertPlaylistId)
                .Select(etime => new { id = etime.Id, playlistId = etime.PlaylistId, priority = etime.PlayOrder, dateEnd = etime.DateEnd, dateStart = etime.DateStart, weekDays = etime.WeekDays, timesAtStr = etime.TimesAtStr })
                .ToArrayAsync()).Select(x => BuildExactTimeAdvertScheduleAsync((x.id, x.playlistId, x.priority, x.dateStart.ToDateTime(), x.dateEnd.ToDateTime(), x.timesAtStr, x.weekDays), readPlayerIds));

            // ToArray drives all the deferred Selects in concatenation order. The helper tasks for
            // each kind are therefore started and waited on only when that part of the sequence is
            // reached.
            return regularSchedules
                .Concat(allEventSchedules)
                .Concat(intervalMinutesSchedules.Select(x => x.Result))
                .Concat(intervalTracksSchedules.Select(x => x.Result))
                .Concat(timeSchedules.Select(x => x.Result)).ToArray();
        }
    }
}
