/*
 * Tests the genre, mood and business-type category repositories, plus the BundleRepository queries
 * that read categories and the shared catalogue. Each run names its categories with a fresh GUID
 * tag and filters on it, so rows from other runs do not affect the assertions. Writes happen in
 * one unit of work and are read back in a new one.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using TelleRo.WebApi.Data.PlaylistCategories.Models;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Bundles
{
    public class PlaylistCategoriesTests
    {
        [Fact]
        public async Task CategoriesOfAllKinds()
        {
            // Format "N" gives 32 hex digits without hyphens; it prefixes every category name
            // created in this run.
            var tag = Guid.NewGuid().ToString("N");
            var playlist = BundleRepositoryTests.Playlist(Guid.NewGuid(), "categorized");
            using (var uow = Db.NewUnitOfWork())
            {
                uow.bundles.Add(playlist);
                await uow.SaveChangesAsync();
                // The same steps run against each repository through IPlaylistCategoryRepository.
                var repositories = new IPlaylistCategoryRepository[]
                {
                    new PlaylistCategoryGenresRepository(uow), new PlaylistCategoryMoodsRepository(uow), new PlaylistCategoryBuisnessTypesRepository(uow)
                };
                foreach (var repository in repositories)
                {
                    await repository.CreateAsync(new PlaylistCategoryModel { Name = tag + "1", CoverFileName = "1.png" });
                    await repository.CreateAsync(new PlaylistCategoryModel { Name = tag + "2", CoverFileName = "2.png" });
                    // Ordering by name puts tag+"1" at ids[0] and tag+"2" at ids[1].
                    var ids = (await repository.GetArrayAsync()).Where(x => x.Name.StartsWith(tag)).OrderBy(x => x.Name).Select(x => x.Id.Value).ToArray();
                    await repository.UpdateAsync(new PlaylistCategoryModel { Id = ids[1], Name = tag + "2b", CoverFileName = "2b.png" });
                    Assert.Equal((tag + "2b", "2b.png"), ((await repository.GetAsync(ids[1])).Name, (await repository.GetAsync(ids[1])).CoverFileName));

                    // Assigning both ids and then {ids[1], -1} leaves only ids[1] on the playlist,
                    // as the second unit of work shows; the unknown id -1 raises no error.
                    await repository.SetPlaylistCategoryAsync(playlist.BundleID, ids);
                    await repository.SetPlaylistCategoryAsync(playlist.BundleID, new[] { ids[1], -1 });
                    // Once ids[0] is removed, getting or removing it again throws
                    // ArgumentOutOfRangeException. Assigning categories to a playlist id that has
                    // no row throws InvalidOperationException.
                    await repository.RemoveAsync(ids[0]);
                    await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => repository.GetAsync(ids[0]));
                    await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => repository.RemoveAsync(ids[0]));
                    await Assert.ThrowsAsync<InvalidOperationException>(() => repository.SetPlaylistCategoryAsync(Guid.NewGuid(), ids));
                }
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var bundles = new BundleRepository(uow, NullLogger<BundleRepository>.Instance);
                var assigned = await bundles.GetPlaylistCategoriesAsync(playlist.BundleID);
                // Each kind's list holds only the renamed category, tagged with the matching
                // PlaylistCategoryKind.
                foreach (var (kind, categories) in new[] { (PlaylistCategoryKind.Genre, assigned.Genres), (PlaylistCategoryKind.Mood, assigned.Moods), (PlaylistCategoryKind.BuisnessType, assigned.BuisnessTypes) })
                {
                    Assert.Equal(new[] { (tag + "2b", kind) }, categories.Select(x => (x.Name, x.Kind)));
                }

                var available = await bundles.GetAvailableCategoriesAsync();
                // Only the surviving mood is offered; the removed one no longer appears among the
                // available categories.
                Assert.Equal(new[] { tag + "2b" }, available.Moods.Where(x => x.Name.StartsWith(tag)).Select(x => x.Name));
                Assert.Contains(available.Genres, x => x.Name == tag + "2b" && x.Kind == PlaylistCategoryKind.Genre);
                // A playlist id with no row gives null rather than empty lists.
                Assert.Null(await bundles.GetPlaylistCategoriesAsync(Guid.NewGuid()));
            }
        }

        [Fact]
        public async Task SharedCatalogueByCategory()
        {
            var tag = Guid.NewGuid().ToString("N");
            var clientId = Guid.NewGuid();
            // video and audio are shared, while notShared keeps Shared null. video is marked Video
            // with 90000 ms, expected back as 90 seconds and content type "video".
            var video = BundleRepositoryTests.Playlist(clientId, "video", true);
            var audio = BundleRepositoryTests.Playlist(clientId, "audio", true);
            var notShared = BundleRepositoryTests.Playlist(clientId, "private");
            video.Video = true;
            video.DurationMs = 90000;
            int genre, mood, type;
            using (var uow = Db.NewUnitOfWork())
            {
                uow.bundles.AddRange(new[] { video, audio, notShared });
                await uow.SaveChangesAsync();
                IPlaylistCategoryRepository genres = new PlaylistCategoryGenresRepository(uow), moods = new PlaylistCategoryMoodsRepository(uow), types = new PlaylistCategoryBuisnessTypesRepository(uow);
                foreach (var repository in new[] { genres, moods, types })
                {
                    await repository.CreateAsync(new PlaylistCategoryModel { Name = tag, CoverFileName = "c.png" });
                }

                genre = (await genres.GetArrayAsync()).Single(x => x.Name == tag).Id.Value;
                mood = (await moods.GetArrayAsync()).Single(x => x.Name == tag).Id.Value;
                type = (await types.GetArrayAsync()).Single(x => x.Name == tag).Id.Value;
                // The genre goes on video and notShared, the mood on audio, and the business type
                // on both shared playlists.
                await genres.SetPlaylistCategoryAsync(video.BundleID, new[] { genre });
                await genres.SetPlaylistCategoryAsync(notShared.BundleID, new[] { genre });
                await moods.SetPlaylistCategoryAsync(audio.BundleID, new[] { mood });
                await types.SetPlaylistCategoryAsync(video.BundleID, new[] { type });
                await types.SetPlaylistCategoryAsync(audio.BundleID, new[] { type });
            }

            using (var uow = Db.NewUnitOfWork())
            {
                IBundleRepository bundles = new BundleRepository(uow, NullLogger<BundleRepository>.Instance);
                var one = bundles.GetSharedPlaylistById(video.BundleID);
                Assert.Equal(("video", "video", TimeSpan.FromSeconds(90)), (one.Name, one.ContentType, one.Duration));
                // A playlist that is not shared is not found by the shared lookup.
                Assert.Null(bundles.GetSharedPlaylistById(notShared.BundleID));
                // The catalogue is narrowed to this test's three playlists. notShared drops out,
                // and audio reports content type "audio".
                var all = bundles.GetSharedPlaylists().Where(x => x.Id == video.BundleID || x.Id == audio.BundleID || x.Id == notShared.BundleID);
                Assert.Equal(new[] { ("audio", "audio"), ("video", "video") }, all.OrderBy(x => x.Name).Select(x => (x.Name, x.ContentType)));
                // Only the shared video playlist is returned, even though notShared also has this
                // genre.
                Assert.Equal(new[] { (video.BundleID, "video") }, bundles.GetSharedPlaylistsByGenreId(genre).Select(x => (x.Id, x.ContentType)));
                Assert.Equal(new[] { (audio.BundleID, "audio") }, bundles.GetSharedPlaylistsByMoodId(mood).Select(x => (x.Id, x.ContentType)));
                Assert.Equal(new[] { ("audio", "audio"), ("video", "video") }, bundles.GetSharedPlaylistsByBuisnessTypeId(type).Select(x => (x.Name, x.ContentType)).OrderBy(x => x));
            }
        }
    }
}
