/*
 * Maps schedule rows, given as tuples, into one shared DbMixedAdvertSchedule shape, one builder
 * per schedule kind. Each builder stamps a ScheduleType tag and passes the same tag with the
 * schedule id to GetPlayerIdsByModernAdvertScheduleIdAsync, so the tag must match what that lookup
 * expects. When readPlayerIds is false, no lookup runs and PlayerIds is an empty array rather than
 * null.
 */
using TelleRo.Cms.Dto.Dal.Adverts;
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.Core.Extensions;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories.Adverts
{
    public partial class AdvertsRepository
    {
        /// <summary>
        /// Event schedules carry only the event name and suppress flag; date, time, weekday and
        /// interval fields are left at their defaults.
        /// </summary>
        private async Task<DbMixedAdvertSchedule> BuildEventAdvertScheduleAsync((string @event, bool suppressAds, long id, Guid playlistId) x, bool readPlayerIds) 
            => new DbMixedAdvertSchedule
            {
                PlaylistId = x.playlistId,
                SuppressAds = x.suppressAds,
                ScheduleId = x.id,
                Event = x.@event,
                ScheduleType = "event",
                
                PlayerIds = readPlayerIds ? await GetPlayerIdsByModernAdvertScheduleIdAsync(x.id, "event") : new Guid[] { }
            };

        /// <summary>
        /// The tuple's priority becomes PlayOrder, and the weekDays integer is turned into a bool
        /// array by ToWeekDaysBoolArray.
        /// </summary>
        private async Task<DbMixedAdvertSchedule> BuildIntervalMinutesAdvertScheduleAsync((long id, int every, Guid playlistId, int priority, DateTime dateStart, DateTime dateEnd, TimeSpan timeStart, TimeSpan timeEnd, int weekDays) x, bool readPlayerIds) 
            => new DbMixedAdvertSchedule
            {
                PlaylistId = x.playlistId,
                Every = x.every,
                DateEnd = x.dateEnd,
                DateStart = x.dateStart,
                PlayOrder = x.priority,
                ScheduleType = "interval-minutes",
                ScheduleId = x.id,
                TimeEnd = x.timeEnd,
                TimeStart = x.timeStart,
                WeekDays = x.weekDays.ToWeekDaysBoolArray(),

                PlayerIds = readPlayerIds ? await GetPlayerIdsByModernAdvertScheduleIdAsync(x.id, "interval-minutes") : new Guid[] { }
            };

        /// <summary>
        /// Same mapping as the minutes builder; only the "interval-tracks" tag differs, so Every is
        /// read against that kind.
        /// </summary>
        private async Task<DbMixedAdvertSchedule> BuildIntervalTracksAdvertScheduleAsync((long id, int every, Guid playlistId, int priority, DateTime dateStart, DateTime dateEnd, TimeSpan timeStart, TimeSpan timeEnd, int weekDays) x, bool readPlayerIds) 
            => new DbMixedAdvertSchedule
            {
                PlaylistId = x.playlistId,
                Every = x.every,
                DateEnd = x.dateEnd,
                DateStart = x.dateStart,
                PlayOrder = x.priority,
                ScheduleType = "interval-tracks",
                ScheduleId = x.id,
                TimeEnd = x.timeEnd,
                TimeStart = x.timeStart,
                WeekDays = x.weekDays.ToWeekDaysBoolArray(),

                PlayerIds = readPlayerIds ? await GetPlayerIdsByModernAdvertScheduleIdAsync(x.id, "interval-tracks") : new Guid[] { }
            };

        /// <summary>
        /// timesAtStr must hold a JSON array of TimeSpan values; the times are sorted ascending, so
        /// ["12:30:00","08:00:00"] yields 08:00 then 12:30. Start and end times are not set for
        /// this kind.
        /// </summary>
        private async Task<DbMixedAdvertSchedule> BuildExactTimeAdvertScheduleAsync((long id, Guid playlistId, int priority, DateTime dateStart, DateTime dateEnd, string timesAtStr, int weekDays) x, bool readPlayerIds) 
            => new DbMixedAdvertSchedule
            {
                PlayAtStr = JsonConvert.DeserializeObject<TimeSpan[]>(x.timesAtStr).OrderBy(t => t).ToArray(),
                PlaylistId = x.playlistId,
                DateEnd = x.dateEnd,
                DateStart = x.dateStart,
                PlayOrder = x.priority,
                ScheduleType = "exact-time",
                ScheduleId = x.id,
                WeekDays = x.weekDays.ToWeekDaysBoolArray(),

                PlayerIds = readPlayerIds ? await GetPlayerIdsByModernAdvertScheduleIdAsync(x.id, "exact-time") : new Guid[] { }
            };
    }
}
