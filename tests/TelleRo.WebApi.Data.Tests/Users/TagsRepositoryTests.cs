/*
 * Tags players and reel playlists for one client, then removes the links in several ways and
 * checks what is left. A tag of another client and a bundle that is not a reel are included so the
 * reads can show what the client filter keeps out. Each block uses a new unit of work, and the
 * later ones save explicitly after the clean and remove calls.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Users
{
    public class TagsRepositoryTests
    {
        [Fact]
        public async Task TagPlayersAndReelPlaylists()
        {
            var clientId = Guid.NewGuid();
            var players = new[] { Guid.NewGuid(), Guid.NewGuid() };
            var reel = new Bundle { BundleID = Guid.NewGuid(), ClientId = clientId, IsReel = true, Name = "reel playlist" };
            var notReel = new Bundle { BundleID = Guid.NewGuid(), ClientId = clientId, Name = "music" };
            var red = new TagEntity { ClientId = clientId, Name = "red" };
            var blue = new TagEntity { ClientId = clientId, Name = "blue" };
            var foreign = new TagEntity { ClientId = Guid.NewGuid(), Name = "foreign" };
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(players.Select(id => new player { PlayerID = id, ClientID = clientId }));
                uow.bundles.AddRange(new[] { reel, notReel });
                ITagsRepository tags = new TagsRepository(uow);
                await tags.AddRangeAsync(new[] { red, blue, foreign });
                // Two tags on two players give four player-tag mappings.
                await tags.AssignTagsToPlayersAsync(new[] { red.Id, blue.Id }, players);
                await tags.AssignTagsToReelPlaylistsAsync(new[] { red.Id, foreign.Id }, new[] { reel.BundleID, notReel.BundleID });
            }

            using (var uow = Db.NewUnitOfWork())
            {
                ITagsRepository tags = new TagsRepository(uow);
                // Only this client's tags are available; "foreign" belongs to another client.
                Assert.Equal(new[] { "blue", "red" }, tags.GetAvailableTagsByClientId(clientId).Select(x => x.Name).OrderBy(x => x));
                Assert.Equal(4, tags.GetPlayersTagsMapping(clientId, players).Count());
                // A tag filter narrows the mappings to blue on both players, two rows.
                Assert.Equal(2, tags.GetPlayersTagsMapping(clientId, players, new[] { blue.Id }).Count());
                Assert.Empty(tags.GetPlayersTagsMapping(Guid.NewGuid(), players));
                // Two mappings come back for the two bundles, and the reel playlist itself lists
                // only red, not the other client's tag.
                Assert.Equal(2, tags.GetReelPlaylistsTagsMapping(clientId, new[] { reel.BundleID, notReel.BundleID }).Count());
                Assert.Equal(new[] { "red" }, tags.GetReelPlaylistTags(reel.BundleID, clientId).Select(x => x.Name));
                Assert.Equal(new[] { red.Id }, await tags.GetReelPlaylistTagIdAsync(reel.BundleID, clientId));

                // The red mappings go first, then cleaning players[0] drops its blue one, leaving
                // only players[1] with blue, as the next block shows.
                await tags.RemovePlayersTagsMappingRangeAsync(tags.GetPlayersTagsMapping(clientId, players, new[] { red.Id }).ToArray());
                await tags.RemovePlaylistsTagsMappingRangeAsync(tags.GetReelPlaylistsTagsMapping(clientId, new[] { reel.BundleID }).ToArray());
                tags.CleanPlayerTagsByPlayerId(players[0]);
                tags.CleanReelPlaylistTagsByReelPlaylistIds(new[] { notReel.BundleID });
                // A tag is removed only for its own client: foreign stays, as FindAsync confirms
                // below, while blue leaves the available list.
                tags.RemoveTagById(clientId, foreign.Id);
                tags.RemoveTagById(clientId, blue.Id);
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                ITagsRepository tags = new TagsRepository(uow);
                Assert.Equal(new[] { players[1] }, tags.GetPlayersTagsMapping(clientId, players).Select(x => x.PlayerId));
                // Removing the reel bundle's mappings and cleaning the other bundle leaves no
                // playlist tag rows for either.
                Assert.Empty(uow.PlaylistTagMaps.Where(x => x.PlaylistId == reel.BundleID || x.PlaylistId == notReel.BundleID));
                Assert.Equal(new[] { "red" }, tags.GetAvailableTagsByClientId(clientId).Select(x => x.Name));
                Assert.NotNull(await tags.FindAsync(foreign.Id));

                // Cleaning by a list of players drops the last blue mapping, so after the save no
                // mappings remain.
                tags.CleanPlayersTagsByPlayerIds(players);
                await uow.SaveChangesAsync();
                Assert.Empty(tags.GetPlayersTagsMapping(clientId, players));
            }
        }
    }
}
