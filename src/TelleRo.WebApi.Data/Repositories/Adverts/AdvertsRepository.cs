/*
 * Reads advert playlists, their tags and their schedules from the Entity Framework context and
 * shapes them into DbAdvert, DbTag and DbMixedAdvertSchedule objects. The list methods for a
 * client, user or player first load the matching playlists with empty Schedules and Tags. A second
 * pass then fills both in by querying each advert's schedules and tags. Schedules come from one
 * legacy table and four modern schedule tables, each mapped to a common record tagged with a
 * schedule-type string; player ids come either from the legacy rows or from per-type player map
 * tables. All queries share one context, and the code awaits each query before it starts the next,
 * with WhenAllInTurnAsync walking lazily built task sequences one element at a time.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Core.Extensions;
using TelleRo.Cms.Dto.Dal.Adverts;
using TelleRo.Cms.Dto.Dal.Tags;
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.EF.Entities.AdvertSchedules;
using TelleRo.WebApi.Data.Models.Players;
using Microsoft.Extensions.Logging;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Adverts
{
    public partial class AdvertsRepository
    {
        /// <summary>
        /// The single Entity Framework context behind every query in this class; the methods await
        /// their queries on it one at a time rather than running them side by side.
        /// </summary>
        private readonly AppContext _context;
        private readonly ILogger<AdvertsRepository> _logger;

        public AdvertsRepository(IUnitOfWork context, ILogger<AdvertsRepository> logger)
        {
            // The unit of work must be an AppContext. A null argument, or any other IUnitOfWork
            // implementation, makes the cast yield null, and construction fails with
            // ArgumentNullException.
            _context = context as AppContext ?? throw new ArgumentNullException(nameof(context));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <summary>
        /// Returns the tags linked to one playlist by inner-joining the playlist-tag map rows to
        /// the tag rows on TagId and filtering on the map's PlaylistId. A map row whose TagId has
        /// no tag row is dropped by the join, and a playlist with no map rows yields an empty
        /// array.
        /// </summary>
        public async Task<DbTag[]> GetAdvertPlaylistTagsAsync(Guid advertPlaylistId)
        {
            return await _context.PlaylistTagMaps
                .Join(_context.Tags,
                    map => map.TagId,
                    t => t.Id,
                    (map, t) => new { map, t })
                .Where(h => h.map.PlaylistId == advertPlaylistId)
                .Select(h => new DbTag
                {
                    Id = h.t.Id,
                    Name = h.t.Name,
                    ClientId = h.t.ClientId
                })
                .ToArrayAsync();
        }

        /// <summary>
        /// Collects the schedules of one playlist from the legacy ReelSchedules table and the four
        /// modern schedule tables, returned in the order regular, interval-tracks,
        /// interval-minutes, event, exact-time. With readPlayerIds false each schedule's PlayerIds
        /// is an empty array and no map table is read; with true, one extra query per schedule
        /// loads its player ids.
        /// </summary>
        public async Task<DbMixedAdvertSchedule[]> GetAdvertSchedulesAsync(Guid advertPlaylistId, bool readPlayerIds = false)
        {
            // Only the needed columns are loaded for the legacy rows; the conversions below run in
            // memory on these loaded values.
            var legacySchedules = await _context.ReelSchedules
                .Where(r => r.ReelID == advertPlaylistId)
                .Select(x => new
                {
                    x.DateEnd, x.DateStart, x.min5, x.ReelID, x.ReelSchedID,
                    x.TimeEnd, x.TimeStart, x.PlayOrder, x.WeekDays
                })
                .ToArrayAsync();

            // Select is lazy, so a row's player-id query starts only when WhenAllInTurnAsync pulls
            // that row, and the async projection awaits it before the next row is pulled; the
            // queries on the shared context therefore run one after another. Times are stored as
            // seconds, e.g. TimeStart 28800 becomes 08:00:00. Legacy rows set no ScheduleId, and
            // their player ids are read by ReelSchedID.
            var regularSchedulesTask = WhenAllInTurnAsync(legacySchedules.Select(x => new
                {
                    DateEnd = x.DateEnd.ToDateTime(),
                    DateStart = x.DateStart.ToDateTime(),
                    Min5 = x.min5.ToMin5Collection().ToArray(),
                    PlaylistId = x.ReelID,
                    PlayerIds = readPlayerIds ? GetPlayerIdsByRegularAdvertScheduleIdAsync(x.ReelSchedID) : Task.FromResult(new Guid[0]),
                    ScheduleType = "regular",
                    TimeEnd = TimeSpan.FromSeconds(x.TimeEnd),
                    TimeStart = TimeSpan.FromSeconds(x.TimeStart),
                    PlayOrder = x.PlayOrder,
                    WeekDays = x.WeekDays.ToWeekDaysBoolArray()
                })
                .Select(async x => new DbMixedAdvertSchedule
                {
                    DateEnd = x.DateEnd,
                    DateStart = x.DateStart,
                    Min5 = x.Min5,
                    PlaylistId = x.PlaylistId,
                    ScheduleType = x.ScheduleType,
                    TimeEnd = x.TimeEnd,
                    TimeStart = x.TimeStart,
                    PlayOrder = x.PlayOrder,
                    WeekDays = x.WeekDays,
                    PlayerIds = await x.PlayerIds
                }));
            // Finishes all legacy conversions, including any player-id queries, before the next
            // table is queried on the same context.
            await regularSchedulesTask;

            // Modern tables are filtered by PlaylistId, and only the columns used in the
            // conversions below are loaded.
            var intervalTracksScheduleModelsTask = _context.AdvertIntervalTracksSchedules
                .Where(x => x.PlaylistId == advertPlaylistId)
                .Select(x => new
                {
                    x.DateEnd, x.DateStart, x.Min5, x.PlaylistId, x.Id,
                    x.TimeEnd, x.TimeStart, x.PlayOrder, x.WeekDays
                })
                .ToArrayAsync();
            // Each modern table query is awaited before the next one starts, so only one query is
            // in flight on the context at this point.
            await intervalTracksScheduleModelsTask;

            var eventScheduleModelsTask = _context.AdvertEventSchedules
                .Where(x => x.PlaylistId == advertPlaylistId)
                .Select(x => new
                {
                    x.DateEnd, x.DateStart, x.PlaylistId, x.Id,
                    x.TimeEnd, x.TimeStart, x.PlayOrder, x.WeekDays
                })
                .ToArrayAsync();
            await eventScheduleModelsTask;

            var exactTimesScheduleModelsTask = _context.AdvertExactTimeSchedules
                .Where(x => x.PlaylistId == advertPlaylistId)
                .Select(x => new
                {
                    x.DateEnd, x.DateStart, x.PlaylistId, x.Id,
                    x.TimeEnd, x.TimeStart, x.PlayOrder, x.WeekDays
                })
                .ToArrayAsync();
            await exactTimesScheduleModelsTask;

            // Interval-minutes rows carry IntervalMinutes instead of a Min5 column. This query is
            // the one started here without an await of its own.
            var intervalMinutesScheduleModelsTask = _context.AdvertIntervalMinutesSchedules
                .Where(x => x.PlaylistId == advertPlaylistId)
                .Select(x => new
                {
                    x.DateEnd, x.DateStart, x.IntervalMinutes, x.PlaylistId, x.Id,
                    x.TimeEnd, x.TimeStart, x.PlayOrder, x.WeekDays
                })
                .ToArrayAsync();

            // Blocks the calling thread until all five tasks have completed. The other four are
            // already finished, so this in effect waits for the interval-minutes query, whose
            // Result is read further down.
            Task.WaitAll(
                regularSchedulesTask,
                intervalTracksScheduleModelsTask,
                eventScheduleModelsTask,
                intervalMinutesScheduleModelsTask,
                exactTimesScheduleModelsTask);

            // Converts the interval-tracks rows the same way as the legacy ones, but keeps the row
            // Id as ScheduleId and, when requested, reads player ids from the interval-tracks
            // player map by that Id. The type string passed here must match a case in
            // GetPlayerIdsByModernAdvertScheduleIdAsync exactly, or an empty array comes back.
            var intervalTracksSchedulesTask = WhenAllInTurnAsync(intervalTracksScheduleModelsTask.Result.Select(x => new
                {
                    DateEnd = x.DateEnd.ToDateTime(),
                    DateStart = x.DateStart.ToDateTime(),
                    Min5 = x.Min5.ToMin5Collection().ToArray(),
                    ScheduleId = x.Id,
                    PlaylistId = x.PlaylistId,
                    PlayerIds = readPlayerIds ? GetPlayerIdsByModernAdvertScheduleIdAsync(x.Id, "interval-tracks") : Task.FromResult(new Guid[0]),
                    ScheduleType = "interval-tracks",
                    TimeEnd = TimeSpan.FromSeconds(x.TimeEnd),
                    TimeStart = TimeSpan.FromSeconds(x.TimeStart),
                    PlayOrder = x.PlayOrder,
                    WeekDays = x.WeekDays.ToWeekDaysBoolArray()
                })
                .Select(async x => new DbMixedAdvertSchedule
                {
                    DateEnd = x.DateEnd,
                    DateStart = x.DateStart,
                    Min5 = x.Min5,
                    PlaylistId = x.PlaylistId,
                    ScheduleId = x.ScheduleId,
                    ScheduleType = x.ScheduleType,
                    TimeEnd = x.TimeEnd,
                    TimeStart = x.TimeStart,
                    PlayOrder = x.PlayOrder,
                    WeekDays = x.WeekDays,
                    PlayerIds = await x.PlayerIds
                }));
            await intervalTracksSchedulesTask;

            // Event rows have no Min5 column, so Min5 is left unset on these schedules; player
            // ids, when requested, come from the event player map.
            var eventSchedulesTask = WhenAllInTurnAsync(eventScheduleModelsTask.Result.Select(x => new
                {
                    DateEnd = x.DateEnd.ToDateTime(),
                    DateStart = x.DateStart.ToDateTime(),
                    ScheduleId = x.Id,
                    PlaylistId = x.PlaylistId,
                    PlayerIds = readPlayerIds ? GetPlayerIdsByModernAdvertScheduleIdAsync(x.Id, "event") : Task.FromResult(new Guid[0]),
                    ScheduleType = "event",
                    TimeEnd = TimeSpan.FromSeconds(x.TimeEnd),
                    TimeStart = TimeSpan.FromSeconds(x.TimeStart),
                    PlayOrder = x.PlayOrder,
                    WeekDays = x.WeekDays.ToWeekDaysBoolArray()
                })
                .Select(async x => new DbMixedAdvertSchedule
                {
                    DateEnd = x.DateEnd,
                    DateStart = x.DateStart,
                    PlaylistId = x.PlaylistId,
                    ScheduleId = x.ScheduleId,
                    ScheduleType = x.ScheduleType,
                    TimeEnd = x.TimeEnd,
                    TimeStart = x.TimeStart,
                    PlayOrder = x.PlayOrder,
                    WeekDays = x.WeekDays,
                    PlayerIds = await x.PlayerIds
                }));
            await eventSchedulesTask;

            // Exact-time schedules take the same shape as event schedules, with no Min5, and their
            // player ids come from the exact-time player map.
            var exactTimeSchedulesTask = WhenAllInTurnAsync(exactTimesScheduleModelsTask.Result.Select(x => new
                {
                    DateEnd = x.DateEnd.ToDateTime(),
                    DateStart = x.DateStart.ToDateTime(),
                    ScheduleId = x.Id,
                    PlaylistId = x.PlaylistId,
                    PlayerIds = readPlayerIds ? GetPlayerIdsByModernAdvertScheduleIdAsync(x.Id, "exact-time") : Task.FromResult(new Guid[0]),
                    ScheduleType = "exact-time",
                    TimeEnd = TimeSpan.FromSeconds(x.TimeEnd),
                    TimeStart = TimeSpan.FromSeconds(x.TimeStart),
                    PlayOrder = x.PlayOrder,
                    WeekDays = x.WeekDays.ToWeekDaysBoolArray()
                })
                .Select(async x => new DbMixedAdvertSchedule
                {
                    DateEnd = x.DateEnd,
                    DateStart = x.DateStart,
                    PlaylistId = x.PlaylistId,
                    ScheduleId = x.ScheduleId,
                    ScheduleType = x.ScheduleType,
                    TimeEnd = x.TimeEnd,
                    TimeStart = x.TimeStart,
                    PlayOrder = x.PlayOrder,
                    WeekDays = x.WeekDays,
                    PlayerIds = await x.PlayerIds
                }));
            await exactTimeSchedulesTask;

            // The IntervalMinutes value goes through the same ToMin5Collection conversion as the
            // Min5 columns and fills the Min5 property. This task is not awaited here; the WhenAll
            // below completes it.
            var intervalMinutesSchedulesTask = WhenAllInTurnAsync(intervalMinutesScheduleModelsTask.Result.Select(x => new
                {
                    DateEnd = x.DateEnd.ToDateTime(),
                    DateStart = x.DateStart.ToDateTime(),
                    Min5 = x.IntervalMinutes.ToMin5Collection().ToArray(),
                    ScheduleId = x.Id,
                    PlaylistId = x.PlaylistId,
                    PlayerIds = readPlayerIds ? GetPlayerIdsByModernAdvertScheduleIdAsync(x.Id, "interval-minutes") : Task.FromResult(new Guid[0]),
                    ScheduleType = "interval-minutes",
                    TimeEnd = TimeSpan.FromSeconds(x.TimeEnd),
                    TimeStart = TimeSpan.FromSeconds(x.TimeStart),
                    PlayOrder = x.PlayOrder,
                    WeekDays = x.WeekDays.ToWeekDaysBoolArray()
                })
                .Select(async x => new DbMixedAdvertSchedule
                {
                    DateEnd = x.DateEnd,
                    DateStart = x.DateStart,
                    Min5 = x.Min5,
                    PlaylistId = x.PlaylistId,
                    ScheduleId = x.ScheduleId,
                    ScheduleType = x.ScheduleType,
                    TimeEnd = x.TimeEnd,
                    TimeStart = x.TimeStart,
                    PlayOrder = x.PlayOrder,
                    WeekDays = x.WeekDays,
                    PlayerIds = await x.PlayerIds
                }));

            // Only the interval-minutes conversion can still be pending here. Once WhenAll
            // finishes, the Result reads below return completed values.
            await Task.WhenAll(
                regularSchedulesTask,
                intervalTracksSchedulesTask,
                intervalMinutesSchedulesTask,
                eventSchedulesTask,
                exactTimeSchedulesTask);

            // The output order is set by these AddRange calls, not by the order in which the
            // tables were read.
            var schedules = new List<DbMixedAdvertSchedule>();
            schedules.AddRange(regularSchedulesTask.Result);
            schedules.AddRange(intervalTracksSchedulesTask.Result);
            schedules.AddRange(intervalMinutesSchedulesTask.Result);
            schedules.AddRange(eventSchedulesTask.Result);
            schedules.AddRange(exactTimeSchedulesTask.Result);

            return schedules.ToArray();
        }

        /// <summary>
        /// Returns the schedules of one playlist that apply to one player. Legacy rows are matched
        /// on their own PlayerID column, while modern schedules are inner-joined to their per-type
        /// player map and kept only where the map's PlayerId matches. Each result's PlayerIds holds
        /// just this player, and a modern schedule with several map rows for the same player
        /// appears once per such row.
        /// </summary>
        public async Task<DbMixedAdvertSchedule[]> GetAdvertSchedulesForPlayerAsync(Guid advertPlaylistId, Guid playerId)
        {
            var legacySchedules = await _context.ReelSchedules
                .Where(r => r.ReelID == advertPlaylistId && r.PlayerID == playerId)
                .Select(x => new
                {
                    x.DateEnd, x.DateStart, x.min5, x.ReelID, x.ReelSchedID,
                    x.TimeEnd, x.TimeStart, x.PlayOrder, x.WeekDays
                })
                .ToArrayAsync();

            // Stays lazy until the AddRange below enumerates it. Legacy schedules get no
            // ScheduleId here either.
            var regularSchedules = legacySchedules.Select(x => new DbMixedAdvertSchedule
            {
                DateEnd = x.DateEnd.ToDateTime(),
                DateStart = x.DateStart.ToDateTime(),
                Min5 = x.min5.ToMin5Collection().ToArray(),
                PlaylistId = x.ReelID,
                PlayerIds = new[] { playerId },
                ScheduleType = "regular",
                TimeEnd = TimeSpan.FromSeconds(x.TimeEnd),
                TimeStart = TimeSpan.FromSeconds(x.TimeStart),
                PlayOrder = x.PlayOrder,
                WeekDays = x.WeekDays.ToWeekDaysBoolArray()
            });

            // Joining schedule Id to the map's ScheduleId drops schedules that have no map rows,
            // and the Where keeps only this playlist's schedules mapped to this player.
            var intervalTracksSchedules = await _context.AdvertIntervalTracksSchedules
                .Join(
                    _context.AdvertIntervalTracksSchedulePlayerMaps,
                    schedule => schedule.Id,
                    playerMap => playerMap.ScheduleId,
                    (schedule, playerMap) => new { schedule, playerMap })
                .Where(x => x.schedule.PlaylistId == advertPlaylistId && x.playerMap.PlayerId == playerId)
                .Select(x => new
                {
                    x.schedule.DateEnd, x.schedule.DateStart, x.schedule.Min5, x.schedule.PlaylistId, x.schedule.Id,
                    x.schedule.TimeEnd, x.schedule.TimeStart, x.schedule.PlayOrder, x.schedule.WeekDays
                })
                .ToArrayAsync();

            // Event, exact-time and interval-minutes schedules follow the same join-and-filter
            // pattern, each against its own player map table.
            var eventSchedules = await _context.AdvertEventSchedules
                .Join(
                    _context.AdvertEventPlayerMaps,
                    schedule => schedule.Id,
                    playerMap => playerMap.ScheduleId,
                    (schedule, playerMap) => new { schedule, playerMap })
                .Where(x => x.schedule.PlaylistId == advertPlaylistId && x.playerMap.PlayerId == playerId)
                .Select(x => new
                {
                    x.schedule.DateEnd, x.schedule.DateStart, x.schedule.PlaylistId, x.schedule.Id,
                    x.schedule.TimeEnd, x.schedule.TimeStart, x.schedule.PlayOrder, x.schedule.WeekDays
                })
                .ToArrayAsync();

            var exactTimeSchedules = await _context.AdvertExactTimeSchedules
                .Join(
                    _context.AdvertExactTimeSchedulePlayerMaps,
                    schedule => schedule.Id,
                    playerMap => playerMap.ScheduleId,
                    (schedule, playerMap) => new { schedule, playerMap })
                .Where(x => x.schedule.PlaylistId == advertPlaylistId && x.playerMap.PlayerId == playerId)
                .Select(x => new
                {
                    x.schedule.DateEnd, x.schedule.DateStart, x.schedule.PlaylistId, x.schedule.Id,
                    x.schedule.TimeEnd, x.schedule.TimeStart, x.schedule.PlayOrder, x.schedule.WeekDays
                })
                .ToArrayAsync();

            var intervalMinutesSchedules = await _context.AdvertIntervalMinutesSchedules
                .Join(
                    _context.AdvertIntervalMinutesPlayerMaps,
                    schedule => schedule.Id,
                    playerMap => playerMap.ScheduleId,
                    (schedule, playerMap) => new { schedule, playerMap })
                .Where(x => x.schedule.PlaylistId == advertPlaylistId && x.playerMap.PlayerId == playerId)
                .Select(x => new
                {
                    x.schedule.DateEnd, x.schedule.DateStart, x.schedule.IntervalMinutes, x.schedule.PlaylistId, x.schedule.Id,
                    x.schedule.TimeEnd, x.schedule.TimeStart, x.schedule.PlayOrder, x.schedule.WeekDays
                })
                .ToArrayAsync();

            // The conversions below match those in GetAdvertSchedulesAsync, so both methods
            // produce the same DbMixedAdvertSchedule for a given row, apart from PlayerIds.
            var mixedSchedules = new List<DbMixedAdvertSchedule>();

            mixedSchedules.AddRange(regularSchedules);

            mixedSchedules.AddRange(intervalTracksSchedules.Select(x => new DbMixedAdvertSchedule
            {
                DateEnd = x.DateEnd.ToDateTime(),
                DateStart = x.DateStart.ToDateTime(),
                Min5 = x.Min5.ToMin5Collection().ToArray(),
                ScheduleId = x.Id,
                PlaylistId = x.PlaylistId,
                PlayerIds = new[] { playerId },
                ScheduleType = "interval-tracks",
                TimeEnd = TimeSpan.FromSeconds(x.TimeEnd),
                TimeStart = TimeSpan.FromSeconds(x.TimeStart),
                PlayOrder = x.PlayOrder,
                WeekDays = x.WeekDays.ToWeekDaysBoolArray()
            }));

            mixedSchedules.AddRange(eventSchedules.Select(x => new DbMixedAdvertSchedule
            {
                DateEnd = x.DateEnd.ToDateTime(),
                DateStart = x.DateStart.ToDateTime(),
                ScheduleId = x.Id,
                PlaylistId = x.PlaylistId,
                PlayerIds = new[] { playerId },
                ScheduleType = "event",
                TimeEnd = TimeSpan.FromSeconds(x.TimeEnd),
                TimeStart = TimeSpan.FromSeconds(x.TimeStart),
                PlayOrder = x.PlayOrder,
                WeekDays = x.WeekDays.ToWeekDaysBoolArray()
            }));

            mixedSchedules.AddRange(exactTimeSchedules.Select(x => new DbMixedAdvertSchedule
            {
                DateEnd = x.DateEnd.ToDateTime(),
                DateStart = x.DateStart.ToDateTime(),
                ScheduleId = x.Id,
                PlaylistId = x.PlaylistId,
                PlayerIds = new[] { playerId },
                ScheduleType = "exact-time",
                TimeEnd = TimeSpan.FromSeconds(x.TimeEnd),
                TimeStart = TimeSpan.FromSeconds(x.TimeStart),
                PlayOrder = x.PlayOrder,
                WeekDays = x.WeekDays.ToWeekDaysBoolArray()
            }));

            // As in GetAdvertSchedulesAsync, IntervalMinutes feeds the Min5 property through
            // ToMin5Collection.
            mixedSchedules.AddRange(intervalMinutesSchedules.Select(x => new DbMixedAdvertSchedule
            {
                DateEnd = x.DateEnd.ToDateTime(),
                DateStart = x.DateStart.ToDateTime(),
                Min5 = x.IntervalMinutes.ToMin5Collection().ToArray(),
                ScheduleId = x.Id,
                PlaylistId = x.PlaylistId,
                PlayerIds = new[] { playerId },
                ScheduleType = "interval-minutes",
                TimeEnd = TimeSpan.FromSeconds(x.TimeEnd),
                TimeStart = TimeSpan.FromSeconds(x.TimeStart),
                PlayOrder = x.PlayOrder,
                WeekDays = x.WeekDays.ToWeekDaysBoolArray()
            }));

            return mixedSchedules.ToArray();
        }

        /// <summary>
        /// Lists a client's advert playlists whose DateStart to DateEnd window contains today's UTC
        /// date, then attaches each playlist's schedules and tags. Active also requires Active &gt;
        /// 0 and reports IsArchived false. ActiveAndArchived drops the Active filter and sets
        /// IsArchived when Active is zero or less. Any other option value gives an empty array
        /// without a query.
        /// </summary>
        public async Task<DbAdvert[]> GetClientAdvertsAsync(Guid clientId, BundleListOptions listOptions = BundleListOptions.Active)
        {
            // The window bounds are inclusive against midnight UTC of the current day. A playlist
            // with DateEnd at any time today passes, while one whose DateStart is later than
            // today's midnight, say 09:00 today, is not listed until the next day.
            var exactDate = DateTime.UtcNow.Date;

            // Rows are loaded into an anonymous projection first and turned into DbAdvert in
            // memory. A null duration counts as 0, and milliseconds become a TimeSpan, e.g. 30000
            // gives 00:00:30. Added takes DateStart and Updated takes DateEnd. Schedules and Tags
            // are empty placeholders that the second pass replaces.
            var advertModels = listOptions switch
            {
                BundleListOptions.Active => (await _context.AdvertPlaylists
                    .Where(r => r.ClientId == clientId && r.DateStart <= exactDate && r.DateEnd >= exactDate && r.Active > 0)
                    .Select(r => new
                    {
                        Added = r.DateStart,
                        Updated = r.DateEnd,
                        DurationMs = r.duration ?? 0,
                        Id = r.ReelID,
                        IsArchived = false,
                        Name = r.reelName,
                        TrackName = r.TrackName,
                        Urn = r.ReelURN,
                        Video = r.Video
                    })
                    .ToArrayAsync())
                    .Select(r => new DbAdvert
                    {
                        Added = r.Added,
                        Updated = r.Updated,
                        Duration = TimeSpan.FromMilliseconds(r.DurationMs),
                        Id = r.Id,
                        IsArchived = r.IsArchived,
                        Name = r.Name,
                        Schedules = new DbMixedAdvertSchedule[0],
                        Tags = new DbTag[0],
                        TrackName = r.TrackName,
                        Urn = r.Urn,
                        Video = r.Video
                    })
                    .ToArray(),

                BundleListOptions.ActiveAndArchived => (await _context.AdvertPlaylists
                    .Where(r => r.ClientId == clientId && r.DateStart <= exactDate && r.DateEnd >= exactDate)
                    .Select(r => new
                    {
                        Added = r.DateStart,
                        Updated = r.DateEnd,
                        DurationMs = r.duration ?? 0,
                        Id = r.ReelID,
                        IsArchived = r.Active <= 0,
                        Name = r.reelName,
                        TrackName = r.TrackName,
                        Urn = r.ReelURN,
                        Video = r.Video
                    })
                    .ToArrayAsync())
                    .Select(r => new DbAdvert
                    {
                        Added = r.Added,
                        Updated = r.Updated,
                        Duration = TimeSpan.FromMilliseconds(r.DurationMs),
                        Id = r.Id,
                        IsArchived = r.IsArchived,
                        Name = r.Name,
                        Schedules = new DbMixedAdvertSchedule[0],
                        Tags = new DbTag[0],
                        TrackName = r.TrackName,
                        Urn = r.Urn,
                        Video = r.Video
                    })
                    .ToArray(),

                _ => new DbAdvert[0],
            };

            // In the second pass, each advert's schedules and tags are fetched one advert after
            // another, because WhenAllInTurnAsync awaits each lazily created task before creating
            // the next. Player ids are not read, since readPlayerIds keeps its default of false.
            // The result keeps the order in which the playlists were loaded.
            return await WhenAllInTurnAsync(advertModels.Select(async r => new DbAdvert
            {
                Checksum = r.Checksum,
                Added = r.Added,
                Updated = r.Updated,
                Schedules = await GetAdvertSchedulesAsync(r.Id),
                Tags = await GetAdvertPlaylistTagsAsync(r.Id),
                Duration = r.Duration,
                Id = r.Id,
                IsArchived = r.IsArchived,
                Name = r.Name,
                TrackName = r.TrackName,
                Urn = r.Urn,
                Video = r.Video
            }));
        }

        /// <summary>
        /// Lists the adverts a player is scheduled for, found only through legacy ReelSchedules
        /// rows with this PlayerID and their reel navigation; a playlist linked to the player only
        /// through a modern schedule player map is not found here. Active applies the same date
        /// window and Active &gt; 0 as the client list, while ActiveAndArchived applies no date
        /// window at all.
        /// </summary>
        public async Task<DbAdvert[]> GetPlayerAdvertsAsync(Guid playerId, BundleListOptions listOptions = BundleListOptions.Active)
        {
            var exactDate = DateTime.UtcNow.Date;

            // A player can have several schedule rows for one playlist, so Distinct collapses
            // identical projected rows into one advert each, comparing every projected field. In
            // the Active branch IsArchived is computed, but the Active > 0 filter makes it false
            // for every row.
            var advertModels = listOptions switch
            {
                BundleListOptions.Active => (await _context.ReelSchedules
                    .Where(m => m.PlayerID == playerId && m.reel.DateStart <= exactDate && m.reel.DateEnd >= exactDate && m.reel.Active > 0)
                    .Select(m => new
                    {
                        Added = m.reel.DateStart,
                        Updated = m.reel.DateEnd,
                        DurationMs = m.reel.duration ?? 0,
                        Id = m.reel.ReelID,
                        IsArchived = m.reel.Active <= 0,
                        Name = m.reel.reelName,
                        TrackName = m.reel.TrackName,
                        Urn = m.reel.ReelURN,
                        Video = m.reel.Video
                    })
                    .Distinct()
                    .ToArrayAsync())
                    .Select(r => new DbAdvert
                    {
                        Added = r.Added,
                        Updated = r.Updated,
                        Duration = TimeSpan.FromMilliseconds(r.DurationMs),
                        Id = r.Id,
                        IsArchived = r.IsArchived,
                        Name = r.Name,
                        Schedules = new DbMixedAdvertSchedule[0],
                        Tags = new DbTag[0],
                        TrackName = r.TrackName,
                        Urn = r.Urn,
                        Video = r.Video
                    })
                    .ToArray(),
                BundleListOptions.ActiveAndArchived => (await _context.ReelSchedules
                    .Where(m => m.PlayerID == playerId)
                    .Select(m => new
                    {
                        Added = m.reel.DateStart,
                        Updated = m.reel.DateEnd,
                        DurationMs = m.reel.duration ?? 0,
                        Id = m.reel.ReelID,
                        IsArchived = m.reel.Active <= 0,
                        Name = m.reel.reelName,
                        TrackName = m.reel.TrackName,
                        Urn = m.reel.ReelURN,
                        Video = m.reel.Video
                    })
                    .Distinct()
                    .ToArrayAsync())
                    .Select(r => new DbAdvert
                    {
                        Added = r.Added,
                        Updated = r.Updated,
                        Duration = TimeSpan.FromMilliseconds(r.DurationMs),
                        Id = r.Id,
                        IsArchived = r.IsArchived,
                        Name = r.Name,
                        Schedules = new DbMixedAdvertSchedule[0],
                        Tags = new DbTag[0],
                        TrackName = r.TrackName,
                        Urn = r.Urn,
                        Video = r.Video
                    })
                    .ToArray(),
                _ => new DbAdvert[0],
            };

            // Schedules come from GetAdvertSchedulesForPlayerAsync, so each schedule's PlayerIds
            // holds only this player; tags are the playlist's full tag set. Adverts are processed
            // one at a time in load order.
            return await WhenAllInTurnAsync(advertModels.Select(async r => new DbAdvert
            {
                Added = r.Added,
                Updated = r.Updated,
                Schedules = await GetAdvertSchedulesForPlayerAsync(r.Id, playerId),
                Tags = await GetAdvertPlaylistTagsAsync(r.Id),
                Duration = r.Duration,
                Id = r.Id,
                IsArchived = r.IsArchived,
                Name = r.Name,
                TrackName = r.TrackName,
                Urn = r.Urn,
                Video = r.Video
            }));
        }

        /// <summary>
        /// Returns the player ids mapped to one modern schedule by reading the player map table
        /// that matches the schedule type. The type strings are compared exactly, so a different
        /// case or spelling falls to the default branch.
        /// </summary>
        public async Task<Guid[]> GetPlayerIdsByModernAdvertScheduleIdAsync(long scheduleId, string scheduleType)
        {
            var playerIds = new Guid[0];

            switch (scheduleType)
            {
                // Regular schedules have no modern map table; their player ids come from
                // GetPlayerIdsByRegularAdvertScheduleIdAsync instead, so an empty array is
                // returned without a query.
                case "regular":
                    return playerIds;

                case "interval-minutes":
                    playerIds = await _context.AdvertIntervalMinutesPlayerMaps
                        .Where(p => p.ScheduleId == scheduleId)
                        .Select(p => p.PlayerId)
                        .ToArrayAsync();
                    return playerIds;

                case "interval-tracks":
                    playerIds = await _context.AdvertIntervalTracksSchedulePlayerMaps
                        .Where(p => p.ScheduleId == scheduleId)
                        .Select(p => p.PlayerId)
                        .ToArrayAsync();
                    return playerIds;

                case "event":
                    playerIds = await _context.AdvertEventPlayerMaps
                        .Where(p => p.ScheduleId == scheduleId)
                        .Select(p => p.PlayerId)
                        .ToArrayAsync();
                    return playerIds;

                case "exact-time":
                    playerIds = await _context.AdvertExactTimeSchedulePlayerMaps
                        .Where(p => p.ScheduleId == scheduleId)
                        .Select(p => p.PlayerId)
                        .ToArrayAsync();
                    return playerIds;

                // Unknown types also return the empty array without touching the context.
                default:
                    return playerIds;
            }
        }

        /// <summary>
        /// Awaits the tasks one at a time in sequence order and returns their results in that same
        /// order; an empty sequence gives an empty array. When the sequence is a lazy Select, each
        /// task is created only after the previous one has finished, so their work on the shared
        /// context does not overlap. A task that throws ends the loop, its exception propagates,
        /// and later elements are never created.
        /// </summary>
        private static async Task<T[]> WhenAllInTurnAsync<T>(IEnumerable<Task<T>> tasks)
        {
            var results = new List<T>();
            foreach (var task in tasks)
            {
                results.Add(await task);
            }

            return results.ToArray();
        }

        /// <summary>
        /// Reads the player ids for one legacy schedule from the reels table, matching ReelRecordID
        /// against the ReelSchedID that GetAdvertSchedulesAsync passes in. Zero, one or several ids
        /// can come back.
        /// </summary>
        public async Task<Guid[]> GetPlayerIdsByRegularAdvertScheduleIdAsync(Guid regularScheduleId)
        {
            return await _context.reels
                .Where(r => r.ReelRecordID == regularScheduleId)
                .Select(r => r.PlayerID)
                .ToArrayAsync();
        }

        /// <summary>
        /// Works like GetClientAdvertsAsync, but selects playlists by UserId instead of ClientId.
        /// The date window, the Active handling and the empty result for other option values are
        /// the same.
        /// </summary>
        public async Task<DbAdvert[]> GetUserAdvertsAsync(Guid userId, BundleListOptions listOptions = BundleListOptions.Active)
        {
            var exactDate = DateTime.UtcNow.Date;

            var advertModels = listOptions switch
            {
                BundleListOptions.Active => (await _context.AdvertPlaylists
                    .Where(r => r.UserId == userId && r.DateStart <= exactDate && r.DateEnd >= exactDate && r.Active > 0)
                    .Select(r => new
                    {
                        Added = r.DateStart,
                        Updated = r.DateEnd,
                        DurationMs = r.duration ?? 0,
                        Id = r.ReelID,
                        IsArchived = false,
                        Name = r.reelName,
                        TrackName = r.TrackName,
                        Urn = r.ReelURN,
                        Video = r.Video
                    })
                    .ToArrayAsync())
                    .Select(r => new DbAdvert
                    {
                        Added = r.Added,
                        Updated = r.Updated,
                        Duration = TimeSpan.FromMilliseconds(r.DurationMs),
                        Id = r.Id,
                        IsArchived = r.IsArchived,
                        Name = r.Name,
                        Schedules = new DbMixedAdvertSchedule[0],
                        Tags = new DbTag[0],
                        TrackName = r.TrackName,
                        Urn = r.Urn,
                        Video = r.Video
                    })
                    .ToArray(),
                BundleListOptions.ActiveAndArchived => (await _context.AdvertPlaylists
                    .Where(r => r.UserId == userId && r.DateStart <= exactDate && r.DateEnd >= exactDate)
                    .Select(r => new
                    {
                        Added = r.DateStart,
                        Updated = r.DateEnd,
                        DurationMs = r.duration ?? 0,
                        Id = r.ReelID,
                        IsArchived = r.Active <= 0,
                        Name = r.reelName,
                        TrackName = r.TrackName,
                        Urn = r.ReelURN,
                        Video = r.Video
                    })
                    .ToArrayAsync())
                    .Select(r => new DbAdvert
                    {
                        Added = r.Added,
                        Updated = r.Updated,
                        Duration = TimeSpan.FromMilliseconds(r.DurationMs),
                        Id = r.Id,
                        IsArchived = r.IsArchived,
                        Name = r.Name,
                        Schedules = new DbMixedAdvertSchedule[0],
                        Tags = new DbTag[0],
                        TrackName = r.TrackName,
                        Urn = r.Urn,
                        Video = r.Video
                    })
                    .ToArray(),
                _ => new DbAdvert[0],
            };

            // Schedules are read without player ids and tags are attached, one advert at a time,
            // in the order the playlists were loaded.
            return await WhenAllInTurnAsync(advertModels.Select(async r => new DbAdvert
            {
                Checksum = r.Checksum,
                Added = r.Added,
                Updated = r.Updated,
                Schedules = await GetAdvertSchedulesAsync(r.Id),
                Tags = await GetAdvertPlaylistTagsAsync(r.Id),
                Duration = r.Duration,
                Id = r.Id,
                IsArchived = r.IsArchived,
                Name = r.Name,
                TrackName = r.TrackName,
                Urn = r.Urn,
                Video = r.Video
            }));
        }
    }
}
