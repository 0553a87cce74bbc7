/*
 * Gathers, for one player, advert playlist schedules that have no separate date, time or
 * day-of-week rows, and returns them as one flat array of DbMixedAdvertSchedule. Five LINQ to
 * Entities queries run one after another: regular schedule items of the given advert playlist,
 * event schedules, interval schedules (emitted twice, as interval-minutes and interval-tracks) and
 * exact-time schedules. Each query is awaited to an array, then mapped in memory to the shared DTO
 * with a ScheduleType label and the player id stamped into PlayerIds. The five groups are
 * concatenated in that fixed order.
 */
using Cms;
using TelleRo.Cms.Auth;
using TelleRo.Cms.Core.Extensions;
using TelleRo.Cms.Dto.Dal.Advertisements;
using TelleRo.Cms.Dto.Dal.Adverts;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Helpers;
using Newtonsoft.Json;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories.Adverts
{
    public partial class AdvertsRepository
    {
        /// <summary>
        /// playerId filters no query; it is only copied into each result's PlayerIds. Only the
        /// regular query is scoped to advertPlaylistId; the other four read their tables without
        /// that filter. The queries are awaited one at a time because they share the EF6 context
        /// through Db, and an EF6 context does not allow concurrent async operations.
        /// </summary>
        public async Task<DbMixedAdvertSchedule[]> GetAdvertSchedulesNoTimes(Guid playerId, Guid advertPlaylistId) {
            // The inner join to Db.playlist drops schedule items whose playlist row is missing.
            // The five NOT EXISTS checks keep an item only if its playlist has no date or time
            // rows and its schedule has no day, exact-time or interval-time rows.
            var regularSchedules = (await (

                from ii in GetPlaylistScheduleItems(advertPlaylistId)

                join a in Db.playlist
                    on ii.playlist_id equals a.playlist_id

                where !_playlistScheduleDates.Any(x => x.playlist_id == ii.playlist_id)
                    && !_playlistScheduleTimes.Any(x => x.playlist_id == ii.playlist_id)
                    && !_playlistScheduleDays.Any(x => x.play_schedule_id == ii.play_schedule_id)
                    && !_playlistsExacttimesEmbedded.Any(x => x.play_schedule_id == ii.play_schedule_id)
                    && !_playlistsIntervalTimeEmbedded.Any(x => x.play_schedule_id == ii.play_schedule_id)

                select new {
                    // Raw columns are projected first, and the conversions below run in memory
                    // after ToArrayAsync, since LINQ to Entities cannot translate custom calls
                    // such as ToDateTime into SQL. time_start and time_end count seconds, so 5400
                    // becomes TimeSpan 01:30:00.
                    DateEnd = ii.date_end,
                    DateStart = ii.date_start,
                    Min5 = ii.min5,
                    PlaylistId = ii.playlist_id,
                    TimeEnd = ii.time_end,
                    TimeStart = ii.time_start,
                    PlayOrder = ii.play_order,
                    WeekDays = ii.week_days,
                    PlayerId = playerId
                }
            ).ToArrayAsync()).Select(x => new DbMixedAdvertSchedule() {
                DateEnd = x.DateEnd.ToDateTime(),
                DateStart = x.DateStart.ToDateTime(),
                Min5 = x.Min5.ToMin5Collection().ToArray(),
                PlaylistId = x.PlaylistId,
                ScheduleType = "regular",
                TimeEnd = TimeSpan.FromSeconds(x.TimeEnd),
                TimeStart = TimeSpan.FromSeconds(x.TimeStart),
                PlayOrder = x.PlayOrder,
                WeekDays = x.WeekDays.ToWeekDaysBoolArray(),
                PlayerIds = new[] { playerId }
            });


            // Event schedules use the same five exclusions as regular items but carry no dates,
            // times or week days; only the playlist, schedule id, event id and suppress-ads flag
            // are filled in.
            var eventSchedules = (await ( 

                from ie in _playlistScheduleEvents

                join a in Db.playlist
                    on ie.playlist_id equals a.playlist_id

                where !_playlistScheduleDates.Any(x => x.playlist_id == ie.playlist_id)
                    && !_playlistScheduleTimes.Any(x => x.playlist_id == ie.playlist_id)
                    && !_playlistScheduleDays.Any(x => x.play_schedule_id == ie.play_schedule_id)
                    && !_playlistsExacttimesEmbedded.Any(x => x.play_schedule_id == ie.play_schedule_id)
                    && !_playlistsIntervalTimeEmbedded.Any(x => x.play_schedule_id == ie.play_schedule_id)
                
                select new {
                    // The @ prefix escapes the C# keyword so the anonymous property can be named
                    // event.
                    @event = ie.event_id,
                    suppressAds = ie.suppress_ads,
                    id = ie.play_schedule_id,
                    playlistId = ie.playlist_id
                }
            ).ToArrayAsync()).Select(x => new DbMixedAdvertSchedule() {
                PlaylistId = x.playlistId,
                SuppressAds = x.suppressAds,
                ScheduleId = x.id,
                Event = x.@event,
                ScheduleType = "event",
                PlayerIds = new[] { playerId }
            });


            // The left joins keep an interval schedule even when its playlist has no output area,
            // date or time row. Each output area adds a joined row, but no output-area column is
            // projected, so Distinct collapses those duplicates to one row per distinct set of
            // projected values. The interval-time table is the source here, so it is not among the
            // exclusions.
            var intervalMinutesExecTime = (await ( // Interval-minutes

                from ie in _playlistsIntervalTimeEmbedded

                join a in Db.playlist
                    on ie.playlist_id equals a.playlist_id

                join ploa in _playlistOutputAreas
                    on a.playlist_id equals ploa.playlist_id
                    into jploa

                from ploa in jploa.DefaultIfEmpty()

                join oa in _outputAreas
                    on ploa.output_area_id equals oa.output_area_id
                    into jo

                from j in jo.DefaultIfEmpty()

                join rsd in _playlistScheduleDates
                    on a.playlist_id equals rsd.playlist_id
                    into jrsd

                from jrs in jrsd.DefaultIfEmpty()

                join rsd1 in _playlistScheduleTimes
                    on a.playlist_id equals rsd1.playlist_id
                    into jrsti

                from jrst in jrsti.DefaultIfEmpty()

                where ie.interval_time_embedded != null
                    && !_playlistScheduleDates.Any(x => x.playlist_id == ie.playlist_id)
                    && !_playlistScheduleTimes.Any(x => x.playlist_id == ie.playlist_id)
                    && !_playlistScheduleDays.Any(x => x.play_schedule_id == ie.play_schedule_id)
                    && !_playlistsExacttimesEmbedded.Any(x => x.play_schedule_id == ie.play_schedule_id)

                select new {
                    // days_of_week holds a JSON array of booleans that is deserialized in memory.
                    // Malformed JSON throws a JsonException when the final ToArray enumerates this
                    // mapping, which fails the whole call.
                    id = ie.play_schedule_id,
                    every = ie.interval_time_embedded.interval_every,
                    playlistId = a.playlist_id,
                    priority = ie.play_order,
                    dateEnd = jrs.end_date,
                    dateStart = jrs.start_date,
                    timeEnd = jrst.end_time,
                    timeStart = jrst.start_time,
                    weekDaysStr = ie.interval_time_embedded.days_of_week
                }
            ).Distinct().ToArrayAsync()).Select(x => new DbMixedAdvertSchedule() {
                PlaylistId = x.playlistId,
                Every = x.every,
                DateEnd = x.dateEnd,
                DateStart = x.dateStart,
                PlayOrder = x.priority,
                ScheduleType = "interval-minutes",
                ScheduleId = x.id,
                TimeEnd = x.timeEnd,
                TimeStart = x.timeStart,
                WeekDays = JsonConvert.DeserializeObject<bool[]>(x.weekDaysStr),          
                PlayerIds = new [] { playerId }
            });


            // This query is identical to the interval-minutes one and only the ScheduleType label
            // differs, so each matching interval schedule appears twice in the result, once under
            // each label.
            var intervalTracksExecTime = (await ( // Interval-tracks

                from ie in _playlistsIntervalTimeEmbedded

                join a in Db.playlist
                    on ie.playlist_id equals a.playlist_id

                join ploa in _playlistOutputAreas
                    on a.playlist_id equals ploa.playlist_id
                    into jploa

                from ploa in jploa.DefaultIfEmpty()

                join oa in _outputAreas
                    on ploa.output_area_id equals oa.output_area_id
                    into jo

                from j in jo.DefaultIfEmpty()

                join rsd in _playlistScheduleDates
                    on a.playlist_id equals rsd.playlist_id
                    into jrsd

                from jrs in jrsd.DefaultIfEmpty()

                join rsd1 in _playlistScheduleTimes
                    on a.playlist_id equals rsd1.playlist_id
                    into jrsti

                from jrst in jrsti.DefaultIfEmpty()

                where ie.interval_time_embedded != null
                    && !_playlistScheduleDates.Any(x => x.playlist_id == ie.playlist_id)
                    && !_playlistScheduleTimes.Any(x => x.playlist_id == ie.playlist_id)
                    && !_playlistScheduleDays.Any(x => x.play_schedule_id == ie.play_schedule_id)
                    && !_playlistsExacttimesEmbedded.Any(x => x.play_schedule_id == ie.play_schedule_id)

                select new {                
                    id = ie.play_schedule_id,
                    every = ie.interval_time_embedded.interval_every,
                    playlistId = a.playlist_id,
                    priority = ie.play_order,
                    dateEnd = jrs.end_date,
                    dateStart = jrs.start_date,
                    timeEnd = jrst.end_time,
                    timeStart = jrst.start_time,
                    weekDaysStr = ie.interval_time_embedded.days_of_week
                }
            ).Distinct().ToArrayAsync()).Select(x => new DbMixedAdvertSchedule() {
                PlaylistId = x.playlistId,
                Every = x.every,
                DateEnd = x.dateEnd,
                DateStart = x.dateStart,
                PlayOrder = x.priority,       
                ScheduleType = "interval-tracks",
                ScheduleId = x.id,
                TimeEnd = x.timeEnd,
                TimeStart = x.timeStart,
                WeekDays = JsonConvert.DeserializeObject<bool[]>(x.weekDaysStr),   
                PlayerIds = new [] { playerId }
            });


            // Exact-time schedules left-join output areas and dates but not times. They also do
            // not exclude schedules that have interval-time rows, so such a schedule can appear
            // here as well as in both interval groups.
            var exactTimeExecTime = (await (

                from ie in _playlistsExacttimesEmbedded

                join a in Db.playlist
                    on ie.playlist_id equals a.playlist_id

                join ploa in _playlistOutputAreas
                    on a.playlist_id equals ploa.playlist_id
                    into jploa

                from ploa in jploa.DefaultIfEmpty()

                join oa in _outputAreas
                    on ploa.output_area_id equals oa.output_area_id
                    into jo

                from j in jo.DefaultIfEmpty()

                join rsd in _playlistScheduleDates
                    on a.playlist_id equals rsd.playlist_id
                    into jrsd

                from jrs in jrsd.DefaultIfEmpty()

                where ie.exacttimes_embedded != null
                    && !_playlistScheduleDates.Any(x => x.playlist_id == ie.playlist_id)
                    && !_playlistScheduleTimes.Any(x => x.playlist_id == ie.playlist_id)
                    && !_playlistScheduleDays.Any(x => x.play_schedule_id == ie.play_schedule_id)

                select new {
                    // times_at is a JSON array of times that is sorted ascending after parsing;
                    // for example ["14:00:00","09:30:00"] becomes [09:30, 14:00]. Distinct runs on
                    // the raw string, before sorting, so two rows whose times differ only in order
                    // both survive.
                    id = ie.play_schedule_id,
                    playlistId = a.playlist_id,
                    priority = ie.play_order,
                    dateEnd = jrs.end_date,
                    dateStart = jrs.start_date,
                    timesAtStr = ie.exacttimes_embedded.times_at,
                    weekDaysStr = ie.exacttimes_embedded.days_of_week
                }
            ).Distinct().ToArrayAsync()).Select(x => new DbMixedAdvertSchedule() {
                PlayAtStr = JsonConvert.DeserializeObject<TimeSpan[]>(x.timesAtStr)
                    .OrderBy(t => t).ToArray(),
                PlaylistId = x.playlistId,
                DateEnd = x.dateEnd,
                DateStart = x.dateStart,
                PlayOrder = x.priority,
                ScheduleType = "exact-time",
                ScheduleId = x.id,
                WeekDays = JsonConvert.DeserializeObject<bool[]>(x.weekDaysStr),
                PlayerIds = new [] { playerId }
            });


            // Concat keeps the group order (regular, event, interval-minutes, interval-tracks,
            // exact-time) and does not deduplicate across groups. The in-memory Select mappings
            // are deferred, so the final ToArray is where they actually run and where any
            // conversion or JSON error surfaces.
            return regularSchedules
                .Concat(eventSchedules)
                .Concat(intervalMinutesExecTime)
                .Concat(intervalTracksExecTime)
                .Concat(exactTimeExecTime)
                .ToArray();
        }
    }
}
