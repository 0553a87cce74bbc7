using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using TelleRo.Cms.Core.Models;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Contracts.Repositories;
using TelleRo.WebApi.Data.PlaylistCategories.Models;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Bundles
{
    public class BundleRepositoryTests
    {
        /// <summary>
        /// Creates a Bundle with a new id and current timestamps. Shared stays null unless given,
        /// and the shared-catalogue tests expect such a playlist to be left out.
        /// </summary>
        internal static Bundle Playlist(Guid clientId, string name, bool? shared = null) =>
            new Bundle { BundleID = Guid.NewGuid(), ClientId = clientId, Name = name, Shared = shared, Updated = DateTime.Now, Added = DateTime.Now };

        /// <summary>
        /// Gives each track a new URN unless one is passed. Pass the same urn to make several
        /// tracks share it, and pass null durationMs for a track with no length.
        /// </summary>
        internal static CoreDesign Track(Guid bundleId, int order, string name, int? durationMs = 1000, string urn = null) =>
            new CoreDesign { DesignID = Guid.NewGuid(), BundleID = bundleId, BundleOrder = order, TrackName = name, DurationMs = durationMs, URN = urn ?? Guid.NewGuid().ToString(), Added = DateTime.Now };

        private static IBundleRepository Bundles(UnitOfWork uow) => new BundleRepository(uow, NullLogger<BundleRepository>.Instance);

        /// <summary>
        /// Reads the new category's id back by name. Single throws unless the name is unique, which
        /// is why callers pass GUID-based names.
        /// </summary>
        private static async Task<int> NewCategoryAsync(IPlaylistCategoryRepository repository, string name)
        {
            await repository.CreateAsync(new PlaylistCategoryModel { Name = name, CoverFileName = name + ".png" });
            return (await repository.GetArrayAsync()).Single(x => x.Name == name).Id.Value;
        }

        [Fact]
        public async Task CreateFindUpdateCopyAndRemovePlaylists()
        {
            var clientId = Guid.NewGuid();
            var userId = Guid.NewGuid();
            var source = Playlist(clientId, "source");
            var other = Playlist(clientId, "other");
            var copyright = Guid.NewGuid();
            var overriddenCopyright = Guid.NewGuid();
            var genre = "genre " + Guid.NewGuid();
            using (var uow = Db.NewUnitOfWork())
            {
                var bundles = Bundles(uow);
                await bundles.AddAsync(source, copyright);
                await bundles.AddAsync(other);
                // Orders 3 and 7 leave gaps; the copy is later expected to have orders 0 and 1,
                // with "first" still before "second".
                uow.coredesigns.AddRange(new[] { Track(source.BundleID, 7, "second"), Track(source.BundleID, 3, "first") });
                var genres = new PlaylistCategoryGenresRepository(uow);
                await genres.SetPlaylistCategoryAsync(source.BundleID, new[] { await NewCategoryAsync(genres, genre) });
                source.Name = "source v2";
                await bundles.UpdateAsync(source);
            }

            Guid copyId;
            using (var uow = Db.NewUnitOfWork())
            {
                var bundles = Bundles(uow);
                Assert.Equal("source v2", (await bundles.FindAsync(source.BundleID)).Name);
                Assert.Null(await bundles.FindAsync(Guid.NewGuid()));
                // Copying an id that has no playlist throws ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => bundles.CopyPlaylistById(Guid.NewGuid(), "none", userId));
                copyId = bundles.CopyPlaylistById(source.BundleID, "copy", userId, new PlaylistCopyOverrideSettings { Public = true, CopyrightTypeId = overriddenCopyright });
                bundles.RemovePlaylistById(other.BundleID);
                // This save commits the copy and the removal before the next unit of work reads
                // them.
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var bundles = Bundles(uow);
                var copy = await bundles.FindAsync(copyId);
                // The copy takes the new name and the copying user, and Public from the override,
                // but keeps the source's client.
                Assert.Equal(("copy", userId, true, clientId), (copy.Name, copy.UserId, copy.Public, copy.ClientId));
                Assert.Equal(new[] { "first", "second" }, uow.coredesigns.Where(x => x.BundleID == copyId).OrderBy(x => x.BundleOrder).Select(x => x.TrackName));
                Assert.Equal(new[] { 0, 1 }, uow.coredesigns.Where(x => x.BundleID == copyId).Select(x => x.BundleOrder).OrderBy(x => x));
                Assert.Equal(overriddenCopyright, uow.bundle_settings.Single(x => x.BundleID == copyId).CopyrightType);
                Assert.Equal(copyright, uow.bundle_settings.Single(x => x.BundleID == source.BundleID).CopyrightType);
                Assert.Equal(PlaylistCopyrightTypes.User, uow.bundle_settings.Single(x => x.BundleID == other.BundleID).CopyrightType);
                // The source's genre carries over to the copy.
                Assert.Equal(new[] { genre }, (await bundles.GetPlaylistCategoriesAsync(copyId)).Genres.Select(x => x.Name));
                Assert.Null(await bundles.FindAsync(other.BundleID));
            }
        }

        [Fact]
        public async Task NamesCoverCopyrightAndDuration()
        {
            var clientId = Guid.NewGuid();
            var basePlaylist = Playlist(clientId, "base");
            var derived = Playlist(clientId, "derived");
            // A schedule row links a player to basePlaylist; derived points at this schedule
            // through BasePlaylistID.
            var schedule = new playlistext { PlaylistID = Guid.NewGuid(), PlayerID = Guid.NewGuid(), BundleID = basePlaylist.BundleID };
            derived.BasePlaylistID = schedule.PlaylistID;
            var copyright = Guid.NewGuid();
            using (var uow = Db.NewUnitOfWork())
            {
                var bundles = Bundles(uow);
                await bundles.AddAsync(basePlaylist);
                uow.bundles.Add(derived);
                uow.playlistexts.Add(schedule);
                uow.coredesigns.AddRange(new[] { Track(basePlaylist.BundleID, 0, "a", 1000), Track(basePlaylist.BundleID, 1, "b", 2500), Track(basePlaylist.BundleID, 2, "c", null) });
                await uow.SaveChangesAsync();

                await bundles.SetCoverAsync(basePlaylist.BundleID, new byte[] { 1, 2, 3 });
                await bundles.SetCoverAsync(derived.BundleID, new byte[] { 9 });
                await bundles.SetCopyrightTypeAsync(basePlaylist.BundleID, copyright);
                // Passing Guid.Empty after a real type leaves the earlier type stored, as asserted
                // below.
                await bundles.SetCopyrightTypeAsync(basePlaylist.BundleID, Guid.Empty);
                // Expected duration: 1000 + 2500, with the null third track adding nothing, gives
                // 3500.
                await bundles.RecalculatePlaylistDurationAsync(basePlaylist.BundleID);
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var bundles = Bundles(uow);
                // GetNameAsync follows derived's BasePlaylistID through the schedule and returns
                // the base playlist's name. GetNamesMapAsync below gives each playlist its own
                // name instead.
                Assert.Equal("base", await bundles.GetNameAsync(derived.BundleID));
                Assert.Equal("base", await bundles.GetNameAsync(basePlaylist.BundleID));
                Assert.Null(await bundles.GetNameAsync(Guid.NewGuid()));
                var names = await bundles.GetNamesMapAsync(new[] { basePlaylist.BundleID, derived.BundleID });
                Assert.Equal(new[] { "base", "derived" }, new[] { names[basePlaylist.BundleID], names[derived.BundleID] });
                Assert.Equal(new byte[] { 1, 2, 3 }, await bundles.GetCoverAsync(basePlaylist.BundleID));
                // Only the base playlist's cover is read back; derived yields null.
                Assert.Null(await bundles.GetCoverAsync(derived.BundleID));
                Assert.Equal(copyright, uow.bundle_settings.Single(x => x.BundleID == basePlaylist.BundleID).CopyrightType);
                Assert.Equal(3500, (await bundles.FindAsync(basePlaylist.BundleID)).DurationMs);
            }
        }

        [Fact]
        public async Task PlayersAndPlaylistsUsingPlaylistOrTrack()
        {
            var clientId = Guid.NewGuid();
            var used = Playlist(clientId, "used");
            var alsoHasTrack = Playlist(clientId, "also");
            var foreign = Playlist(Guid.NewGuid(), "foreign");
            var urn = Guid.NewGuid();
            var track = Track(used.BundleID, 0, "shared track", urn: urn.ToString());
            var players = new[] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
            using (var uow = Db.NewUnitOfWork())
            {
                // Players 0 and 1 belong to clientId; player 2 belongs to another client.
                uow.players.AddRange(players.Select((id, i) => new player { PlayerID = id, ClientID = i < 2 ? clientId : Guid.NewGuid(), Registered = DateTime.Now, LastSeen = DateTime.Now }));
                // Four schedules for used: two on player 0 and one each on players 1 and 2.
                uow.playlistexts.AddRange(new[] { 0, 0, 1, 2 }.Select(i => new playlistext { PlaylistID = Guid.NewGuid(), PlayerID = players[i], BundleID = used.BundleID }));
                uow.bundles.AddRange(new[] { used, alsoHasTrack, foreign });
                uow.coredesigns.AddRange(new[] { track, Track(used.BundleID, 1, "again", urn: urn.ToString()), Track(alsoHasTrack.BundleID, 0, "x", urn: urn.ToString()), Track(foreign.BundleID, 0, "y", urn: urn.ToString()) });
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var bundles = Bundles(uow);
                // The count is 4, one per schedule, so player 0's two schedules count twice.
                Assert.Equal(4, await bundles.GetLinkedPlayersCountAsync(used.BundleID));
                Assert.Equal(0, await bundles.GetLinkedPlayersCountAsync(alsoHasTrack.BundleID));
                // Only clientId's players 0 and 1 are expected; the test applies Distinct because
                // player 0 has two schedules.
                Assert.Equal(players.Take(2).OrderBy(x => x), (await bundles.GetPlayerIdsByPlaylistIdAsync(used.BundleID, clientId)).Distinct().OrderBy(x => x));
                // The URN sits in used twice, in also once and in foreign once. Foreign belongs to
                // another client and is excluded, and used appears once among the map values.
                var byTrack = await bundles.GetUserPlaylistsUsingTrackByTrackUrnMapAsync(clientId, urn);
                Assert.Equal(new[] { "also", "used" }, byTrack.Values.OrderBy(x => x));
                Assert.Equal(used.BundleID, bundles.GetPlaylistIdByTrackId(track.DesignID));
                // An unknown track id yields Guid.Empty rather than null or an exception.
                Assert.Equal(Guid.Empty, bundles.GetPlaylistIdByTrackId(Guid.NewGuid()));
            }
        }

        [Fact]
        public async Task SpecialEventPlaylistsOfPlayer()
        {
            var clientId = Guid.NewGuid();
            var playerId = Guid.NewGuid();
            var otherPlayerId = Guid.NewGuid();
            var first = Playlist(clientId, "first");
            var second = Playlist(clientId, "second");
            using (var uow = Db.NewUnitOfWork())
            {
                uow.Clients.Add(new Client { ClientId = clientId, Name = "client" });
                uow.players.AddRange(new[] { playerId, otherPlayerId }.Select(id => new player { PlayerID = id, ClientID = clientId, Registered = DateTime.Now, LastSeen = DateTime.Now }));
                // first is scheduled twice on playerId and once on otherPlayerId; second has no
                // schedule at all.
                uow.playlistexts.AddRange(new[] { playerId, playerId, otherPlayerId }.Select(id => new playlistext { PlaylistID = Guid.NewGuid(), PlayerID = id, BundleID = first.BundleID }));
                uow.bundles.AddRange(new[] { first, second });
                await uow.SaveChangesAsync();
                var bundles = Bundles(uow);
                await bundles.UpdateSpecialEventsPlaylistsAsync(playerId, new[] { first.BundleID, second.BundleID });
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var bundles = Bundles(uow);
                Assert.Equal(new[] { "first", "second" }, (await bundles.GetSpecialEventsPlaylistsAsync(playerId)).Select(x => x.Name).OrderBy(x => x));
                Assert.Empty(await bundles.GetSpecialEventsPlaylistsAsync(Guid.NewGuid()));
                Assert.True(await bundles.CheckPlaylistIsSpecialAsync(second.BundleID));
                // Cleaning and then updating replaces the player's set, leaving only second. After
                // that, first is no longer reported as special.
                await bundles.CleanSpecialEventsPlaylistsAsync(playerId);
                await bundles.UpdateSpecialEventsPlaylistsAsync(playerId, new[] { second.BundleID });
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var bundles = Bundles(uow);
                Assert.Equal(new[] { second.BundleID }, (await bundles.GetSpecialEventsPlaylistsAsync(playerId)).Select(x => x.Id));
                Assert.False(await bundles.CheckPlaylistIsSpecialAsync(first.BundleID));
            }
        }

        [Fact]
        public async Task RemovePlayerReelsByTag()
        {
            var clientId = Guid.NewGuid();
            var tagged = Playlist(clientId, "tagged");
            var untagged = Playlist(clientId, "untagged");
            var playerId = Guid.NewGuid();
            var otherPlayerId = Guid.NewGuid();
            // Next excludes its upper bound, so tagId is at most int.MaxValue - 1 and tagId + 1
            // cannot overflow.
            var tagId = new Random().Next(1000000, int.MaxValue);
            reel Reel(Guid player, Bundle bundle) => new reel { ReelRecordID = Guid.NewGuid(), PlayerID = player, BundleID = bundle.BundleID };
            // Reels that must survive: playerId's reel of the untagged playlist and
            // otherPlayerId's reel of the tagged one.
            var kept = new[] { Reel(playerId, untagged), Reel(otherPlayerId, tagged) };
            using (var uow = Db.NewUnitOfWork())
            {
                uow.bundles.AddRange(new[] { tagged, untagged });
                uow.PlaylistTagMaps.Add(new PlaylistTagMap { PlaylistId = tagged.BundleID, TagId = tagId });
                uow.reels.AddRange(kept.Concat(new[] { Reel(playerId, tagged), Reel(playerId, tagged) }));
                await uow.SaveChangesAsync();
                // A tag mapped to no playlist removes nothing. The real tag then removes only
                // playerId's two reels of the tagged playlist.
                await Bundles(uow).RemovePlayerReelsByTagAsync(playerId, tagId + 1);
                await Bundles(uow).RemovePlayerReelsByTagAsync(playerId, tagId);
            }

            using (var uow = Db.NewUnitOfWork())
            {
                // Reads the reels of both players; only the two kept reels should remain.
                var left = uow.reels.Where(x => x.PlayerID == playerId || x.PlayerID == otherPlayerId).Select(x => x.ReelRecordID).ToList();
                Assert.Equal(kept.Select(x => x.ReelRecordID).OrderBy(x => x), left.OrderBy(x => x));
            }
        }
    }
}
