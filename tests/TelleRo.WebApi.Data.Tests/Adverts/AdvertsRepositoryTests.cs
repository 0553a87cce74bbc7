/*
 * Checks AdvertsRepository's read methods against rows saved in the database. Each test builds
 * entities with the helpers below and saves them through Add in one or two batches. It then opens
 * a new unit of work, creates the repository on it and compares what the queries return. Every
 * client, user, player and playlist id is a fresh Guid, so a query filtered by one sees only its
 * own test's rows, and a query with an unknown Guid is expected to return nothing. AddSchedules is
 * shared by two tests and gives one playlist a schedule of every kind, each mapped to one or both
 * of two players.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using TelleRo.Cms.Core.Extensions;
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.EF.Entities.AdvertSchedules;
using TelleRo.WebApi.Data.Models.Players;
using TelleRo.WebApi.Data.Repositories.Adverts;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Adverts
{
    public class AdvertsRepositoryTests
    {
        /// <summary>
        /// Computed once for the class, as today's UTC date at midnight; Advert and Playlist take
        /// their dates as whole-day offsets from it.
        /// </summary>
        private static readonly DateTime Today = DateTime.UtcNow.Date;

        /// <summary>
        /// Adds each row to the set of its runtime type and saves them all with one SaveChanges, in
        /// a unit of work of its own that is disposed before the test reads. Tests make a second
        /// call when a row uses the Id of one saved by the first call, as PlaylistTagMap does with
        /// tag.Id.
        /// </summary>
        private static void Add(params object[] rows)
        {
            using (var uow = Db.NewUnitOfWork())
            {
                foreach (var row in rows)
                {
                    uow.Set(row.GetType()).Add(row);
                }

                uow.SaveChanges();
            }
        }

        /// <summary>
        /// The repository gets a logger that drops its messages; the unit of work passed in is
        /// owned and disposed by the calling test.
        /// </summary>
        private static AdvertsRepository Repository(UnitOfWork uow) =>
            new AdvertsRepository(uow, NullLogger<AdvertsRepository>.Instance);

        /// <summary>
        /// An advert that started two days ago and ends daysLeft days from today, so daysLeft -1
        /// gives one that ended yesterday (the "expired" and "gone" rows). Active is 1 or 0, and
        /// duration 90000 is expected back as a 90-second Duration.
        /// </summary>
        private static AdvertPlaylist Advert(Guid clientId, Guid userId, string name, int active, int daysLeft) => new AdvertPlaylist
        {
            ReelID = Guid.NewGuid(), ClientId = clientId, UserId = userId, reelName = name, Active = active, duration = 90000,
            DateStart = Today.AddDays(-2), DateEnd = Today.AddDays(daysLeft), TrackName = "track " + name, ReelURN = "urn:" + name, Video = true
        };

        /// <summary>
        /// A regular schedule with fixed values that AdvertPlaylistSchedules reads back: dates in
        /// epoch seconds, TimeStart 3600 s as one hour, min5 3 (bits 0 and 1) as the minutes "0,5",
        /// and WeekDays 65 (bits 0 and 6) as only the first and last day true. Passing id lets the
        /// schedule share a reel record's id.
        /// </summary>
        private static ReelSchedule Regular(Guid advertId, Guid playerId, Guid? id = null) => new ReelSchedule
        {
            ReelSchedID = id ?? Guid.NewGuid(), ReelID = advertId, PlayerID = playerId,
            DateStart = 1700000000, DateEnd = 1800000000, min5 = 3, TimeStart = 3600, TimeEnd = 7200, PlayOrder = 2, WeekDays = 65
        };

        /// <summary>
        /// Returns a bundle and a design that are not linked yet; Rows links them. isReel false
        /// makes a non-reel bundle, which GetAdvertsByClientForPlayerAsync is expected to leave
        /// out, and DurationMs 5000 is expected back as 5 seconds.
        /// </summary>
        private static (Bundle, CoreDesign) Playlist(Guid clientId, string name, bool archived = false, bool isReel = true) =>
            (new Bundle { BundleID = Guid.NewGuid(), ClientId = clientId, Name = name, IsReel = isReel, Archived = archived, Added = Today },
             new CoreDesign { DesignID = Guid.NewGuid(), DurationMs = 5000, TrackName = "track " + name, URN = "urn:" + name, Checksum = "sum " + name });

        /// <summary>
        /// The tuple holds references, so setting BundleID here changes the caller's design too;
        /// any other change to the pair, such as a null DurationMs, must be made on the same
        /// objects.
        /// </summary>
        private static object[] Rows((Bundle bundle, CoreDesign design) playlist)
        {
            playlist.design.BundleID = playlist.bundle.BundleID;
            return new object[] { playlist.bundle, playlist.design };
        }

        [Fact]
        public async Task ClientAndUserAdverts()
        {
            var (clientId, userId) = (Guid.NewGuid(), Guid.NewGuid());
            var active = Advert(clientId, userId, "one", 1, 2);
            var inactive = Advert(clientId, userId, "two", 0, 2);
            var tag = new TagEntity { ClientId = clientId, Name = "summer" };
            var (reel, archivedReel, music) = (Playlist(clientId, "reel"), Playlist(clientId, "old", true), Playlist(clientId, "music", false, false));
            // The first batch holds the three adverts, a regular schedule for "one" on an
            // unrelated player, and the tag; the tag map goes in the second batch because it uses
            // tag.Id.
            Add(active, inactive, Advert(clientId, userId, "expired", 1, -1), Regular(active.ReelID, Guid.NewGuid()), tag);
            Add(Rows(reel).Concat(Rows(archivedReel)).Concat(Rows(music)).Append(new PlaylistTagMap { PlaylistId = active.ReelID, TagId = tag.Id }).ToArray());

            using (var uow = Db.NewUnitOfWork())
            {
                var adverts = Repository(uow);
                // By default only "one" is listed: "two" is inactive and "expired" has ended. Its
                // duration comes back as 90 s, and its regular schedule and "summer" tag are
                // attached.
                var listed = Assert.Single(await adverts.GetClientAdvertsAsync(clientId));
                Assert.Equal((active.ReelID, "one", "urn:one", TimeSpan.FromSeconds(90), false), (listed.Id, listed.Name, listed.Urn, listed.Duration, listed.IsArchived));
                Assert.Equal("regular", Assert.Single(listed.Schedules).ScheduleType);
                Assert.Equal("summer", Assert.Single(listed.Tags).Name);
                // ActiveAndArchived adds the inactive "two", flagged as archived, but still leaves
                // out the advert that has ended.
                var both = (await adverts.GetClientAdvertsAsync(clientId, BundleListOptions.ActiveAndArchived)).OrderBy(x => x.Name).ToArray();
                Assert.Equal(new[] { ("one", false), ("two", true) }, both.Select(x => (x.Name, x.IsArchived)));
                // All three adverts share userId, yet only the active one that has not ended is
                // returned.
                Assert.Equal(active.ReelID, Assert.Single(await adverts.GetUserAdvertsAsync(userId)).Id);
                Assert.Empty(await adverts.GetClientAdvertsAsync(Guid.NewGuid()));

                // Bundle listing: Active gives the non-archived reel, Archived gives the archived
                // one, and All gives two because the music bundle has IsReel false.
                var bundles = Assert.Single(await adverts.GetAdvertsByClientForPlayerAsync(clientId, BundleListOptions.Active));
                Assert.Equal(("reel", "track reel", TimeSpan.FromSeconds(5)), (bundles.Name, bundles.TrackName, bundles.Duration));
                Assert.Equal("old", Assert.Single(await adverts.GetAdvertsByClientForPlayerAsync(clientId, BundleListOptions.Archived)).Name);
                Assert.Equal(2, (await adverts.GetAdvertsByClientForPlayerAsync(clientId, BundleListOptions.All)).Length);
            }
        }

        [Fact]
        public async Task PlayerAdverts()
        {
            var playerId = Guid.NewGuid();
            var active = Advert(Guid.NewGuid(), Guid.NewGuid(), "one", 1, 2);
            var expired = Advert(Guid.NewGuid(), Guid.NewGuid(), "gone", 1, -1);
            var inactive = Advert(Guid.NewGuid(), Guid.NewGuid(), "off", 0, 2);
            // Its duration is null; the ActiveAndArchived query below still has to list "off".
            inactive.duration = null;
            // Four bundles reach the player in different ways: "by reel" through a reel row, the
            // archived "by schedule" through an event schedule mapped to the player, "by device"
            // through its own PlayerId, and "parent" through a playerplaylist row; "by device"
            // also names "parent" as its PlaylistID.
            var (byReel, bySchedule, byDevice, parent) = (Playlist(Guid.NewGuid(), "by reel"), Playlist(Guid.NewGuid(), "by schedule", true), Playlist(Guid.NewGuid(), "by device"), Playlist(Guid.NewGuid(), "parent"));
            byDevice.Item1.PlayerId = playerId;
            // A null DurationMs is expected back as TimeSpan.Zero.
            byReel.Item2.DurationMs = null;
            byDevice.Item1.PlaylistID = parent.Item1.BundleID;
            var schedule = new AdvertEventSchedule { PlaylistId = bySchedule.Item1.BundleID };
            // "one" gets two regular schedules on the player, which gives Schedules.Length 2
            // below; "gone" and "off" get one each.
            Add(active, expired, inactive, Regular(active.ReelID, playerId), Regular(active.ReelID, playerId), Regular(expired.ReelID, playerId), Regular(inactive.ReelID, playerId), schedule,
                new reel { ReelRecordID = Guid.NewGuid(), PlayerID = playerId, BundleID = byReel.Item1.BundleID },
                new playerplaylist { PlaylistID = parent.Item1.BundleID, PlayerId = playerId });
            Add(Rows(byReel).Concat(Rows(bySchedule)).Concat(Rows(byDevice)).Concat(Rows(parent))
                .Append(new AdvertEventPlayerMap { ScheduleId = schedule.Id, PlayerId = playerId }).ToArray());

            using (var uow = Db.NewUnitOfWork())
            {
                var adverts = Repository(uow);
                // Unlike the client list, ActiveAndArchived here also includes the expired "gone"
                // besides the inactive "off"; the default keeps only "one", and each of its
                // schedules names just this player.
                var listed = Assert.Single(await adverts.GetPlayerAdvertsAsync(playerId));
                Assert.Equal(("one", 2), (listed.Name, listed.Schedules.Length));
                Assert.All(listed.Schedules, x => Assert.Equal(new[] { playerId }, x.PlayerIds));
                Assert.Equal(new[] { "gone", "off", "one" }, (await adverts.GetPlayerAdvertsAsync(playerId, BundleListOptions.ActiveAndArchived)).Select(x => x.Name).OrderBy(x => x));

                // Active gives only "by reel", with its Checksum and a zero Duration;
                // ArchivedAndActive adds the archived "by schedule", and "by device" and "parent"
                // appear in neither result.
                var forPlayer = Assert.Single(await adverts.GetAdvertsForPlayer(playerId, BundleListOptions.Active));
                Assert.Equal(("by reel", "sum by reel", TimeSpan.Zero), (forPlayer.Name, forPlayer.Checksum, forPlayer.Duration));
                Assert.Equal(new[] { "by reel", "by schedule" }, (await adverts.GetAdvertsForPlayer(playerId, BundleListOptions.ArchivedAndActive)).Select(x => x.Name).OrderBy(x => x));

                // Only the bundle whose PlayerId is this player comes back, carrying the name of
                // the playlist it points to as its PlaylistName.
                var byPlayerDevice = Assert.Single(await adverts.GetAdvertsByDeviceForPlayerAsync(playerId, BundleListOptions.All));
                Assert.Equal(("by device", "parent"), (byPlayerDevice.Name, byPlayerDevice.PlaylistName));
                Assert.Empty(await adverts.GetAdvertsByDeviceForPlayerAsync(Guid.NewGuid(), BundleListOptions.All));
            }
        }

        /// <summary>
        /// Gives a new playlist id two reel rows, one per player, a regular schedule for players[0]
        /// whose id equals the first reel row's id, and one schedule each of the event,
        /// interval-minutes, interval-tracks and exact-time kinds. The player maps go in a second
        /// Add because they use the Ids of the schedules saved by the first. The event is mapped to
        /// both players, interval-minutes and exact-time to players[0], and interval-tracks to
        /// players[1].
        /// </summary>
        private static (Guid playlistId, Guid[] players, Guid reelId, AdvertEventSchedule ev, AdvertIntervalMinutesSchedule minutes) AddSchedules()
        {
            var playlistId = Guid.NewGuid();
            var players = new[] { Guid.NewGuid(), Guid.NewGuid() };
            var reels = players.Select(p => new reel
            {
                ReelRecordID = Guid.NewGuid(), PlayerID = p, BundleID = playlistId, Start = 1700000000, End = 1800000000,
                StartTimeS = 3600, EndTimeS = 7200, Min5Mask = 3, WeekDays = 65, PlayOrder = 2
            }).ToArray();
            var ev = new AdvertEventSchedule { PlaylistId = playlistId, EventId = "door", SuppressAds = true, DateStart = 1700000000, DateEnd = 1800000000 };
            var minutes = new AdvertIntervalMinutesSchedule { PlaylistId = playlistId, IntervalMinutes = 15, DateStart = 1700000000, DateEnd = 1800000000, TimeStart = 60, WeekDays = 2 };
            var tracks = new AdvertIntervalTracksSchedule { PlaylistId = playlistId, IntervalTracks = 3, Min5 = 4, DateStart = 1700000000, DateEnd = 1800000000 };
            var exact = new AdvertExactTimeSchedule { PlaylistId = playlistId, TimesAtStr = "[\"10:30:00\",\"08:00:00\"]", DateStart = 1700000000, DateEnd = 1800000000, PlayOrder = 4 };
            Add(reels[0], reels[1], Regular(playlistId, players[0], reels[0].ReelRecordID), ev, minutes, tracks, exact);
            Add(new AdvertEventPlayerMap { ScheduleId = ev.Id, PlayerId = players[0] }, new AdvertEventPlayerMap { ScheduleId = ev.Id, PlayerId = players[1] },
                new AdvertIntervalMinutesPlayerMap { ScheduleId = minutes.Id, PlayerId = players[0] },
                new AdvertIntervalTracksSchedulePlayerMap { ScheduleId = tracks.Id, PlayerId = players[1] },
                new AdvertExactTimeSchedulePlayerMap { ScheduleId = exact.Id, PlayerId = players[0] });
            return (playlistId, players, reels[0].ReelRecordID, ev, minutes);
        }

        [Fact]
        public async Task AdvertPlaylistSchedules()
        {
            var (playlistId, players, _, _, _) = AddSchedules();
            using (var uow = Db.NewUnitOfWork())
            {
                var adverts = Repository(uow);
                // With players included, the regular entry lists players[0] only and the event
                // entry (index 3) lists both players; without the flag every PlayerIds is empty.
                var all = await adverts.GetAdvertSchedulesAsync(playlistId, true);
                Assert.Equal(new[] { "regular", "interval-tracks", "interval-minutes", "event", "exact-time" }, all.Select(x => x.ScheduleType));
                Assert.Equal(new[] { players[0] }, all[0].PlayerIds);
                Assert.Equal((1700000000L.ToDateTime(), TimeSpan.FromHours(1), "0,5"), (all[0].DateStart, all[0].TimeStart.Value, string.Join(",", all[0].Min5)));
                Assert.Equal(new[] { true, false, false, false, false, false, true }, all[0].WeekDays);
                Assert.Equal(players.OrderBy(x => x), all[3].PlayerIds.OrderBy(x => x));
                Assert.All(await adverts.GetAdvertSchedulesAsync(playlistId), x => Assert.Empty(x.PlayerIds));

                // GetAdvertSchedules orders the kinds differently, and its regular entry lists
                // both players, each of whom has a reel row for the playlist.
                var joined = await adverts.GetAdvertSchedules(playlistId, true);
                Assert.Equal(new[] { "regular", "event", "interval-minutes", "interval-tracks", "exact-time" }, joined.Select(x => x.ScheduleType));
                Assert.Equal(players.OrderBy(x => x), joined[0].PlayerIds.OrderBy(x => x));
                Assert.Equal(("door", true), (joined[1].Event, joined[1].SuppressAds));
                // TimeStart 60 is read as one minute, and WeekDays 2 (bit 1) is read as only the
                // second day true.
                Assert.Equal((15, 1700000000L.ToDateTime(), 1800000000L.ToDateTime(), TimeSpan.FromMinutes(1)), (joined[2].Every, joined[2].DateStart, joined[2].DateEnd, joined[2].TimeStart.Value));
                Assert.Equal(new[] { false, true, false, false, false, false, false }, joined[2].WeekDays);
                Assert.Equal((3, players[1]), (joined[3].Every, Assert.Single(joined[3].PlayerIds)));
                // The times are stored as "10:30:00" then "08:00:00" and are expected back sorted.
                Assert.Equal(new[] { TimeSpan.FromHours(8), new TimeSpan(10, 30, 0) }, joined[4].PlayAtStr);
                Assert.Equal(4, joined[4].PlayOrder);

                // players[1] is mapped only to the interval-tracks and event schedules; no regular
                // entry is expected even though it has a reel row for the playlist.
                var forPlayer = await adverts.GetAdvertSchedulesForPlayerAsync(playlistId, players[1]);
                Assert.Equal(new[] { "interval-tracks", "event" }, forPlayer.Select(x => x.ScheduleType));
                Assert.All(forPlayer, x => Assert.Equal(new[] { players[1] }, x.PlayerIds));
                Assert.Empty(await adverts.GetAdvertSchedulesAsync(Guid.NewGuid(), true));
            }
        }

        [Fact]
        public async Task PlayersOfSchedule()
        {
            var (_, players, reelId, ev, minutes) = AddSchedules();
            using (var uow = Db.NewUnitOfWork())
            {
                var adverts = Repository(uow);
                // The type string chooses which schedule's player maps are searched: the event id
                // finds both players as "event", but nothing as "regular" or an unknown type.
                Assert.Equal(players.OrderBy(x => x), (await adverts.GetPlayerIdsByModernAdvertScheduleIdAsync(ev.Id, "event")).OrderBy(x => x));
                Assert.Equal(new[] { players[0] }, await adverts.GetPlayerIdsByModernAdvertScheduleIdAsync(minutes.Id, "interval-minutes"));
                Assert.Empty(await adverts.GetPlayerIdsByModernAdvertScheduleIdAsync(ev.Id, "regular"));
                Assert.Empty(await adverts.GetPlayerIdsByModernAdvertScheduleIdAsync(ev.Id, "unknown"));
                // reelId is both the first reel row's id and the regular schedule's id, and both
                // belong to players[0].
                Assert.Equal(new[] { players[0] }, await adverts.GetPlayerIdsByRegularAdvertScheduleIdAsync(reelId));
                Assert.Empty(await adverts.GetPlayerIdsByRegularAdvertScheduleIdAsync(Guid.NewGuid()));
            }
        }

        [Fact]
        public async Task AdvertPlaylistTags()
        {
            // No bundle is saved for this playlist id; the two tags belong to different clients
            // and both are expected back, sorted here by name.
            var playlistId = Guid.NewGuid();
            var tags = new[] { new TagEntity { ClientId = Guid.NewGuid(), Name = "red" }, new TagEntity { ClientId = Guid.NewGuid(), Name = "blue" } };
            Add(tags);
            Add(tags.Select(t => (object)new PlaylistTagMap { PlaylistId = playlistId, TagId = t.Id }).ToArray());
            using (var uow = Db.NewUnitOfWork())
            {
                var adverts = Repository(uow);
                var read = (await adverts.GetAdvertPlaylistTagsAsync(playlistId)).OrderBy(x => x.Name).ToArray();
                Assert.Equal(new[] { ("blue", tags[1].Id, tags[1].ClientId), ("red", tags[0].Id, tags[0].ClientId) }, read.Select(x => (x.Name, x.Id, x.ClientId)));
                Assert.Empty(await adverts.GetAdvertPlaylistTagsAsync(Guid.NewGuid()));
            }
        }
    }
}
