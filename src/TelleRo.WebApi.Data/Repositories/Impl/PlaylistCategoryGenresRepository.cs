/*
 * Manages playlist genre categories directly on the AppContext, following the same pattern as the
 * business-type repository. Genres are created, listed, fetched, updated and deleted, and each
 * change is saved immediately. A playlist's linked genres can also be replaced. The entity key is
 * GenreId, exposed as the model's Id, and missing records raise ArgumentOutOfRangeException.
 */
using System.Linq.Expressions;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using System.Data.Entity;
using System.Linq;
using System;
using TelleRo.WebApi.Data.PlaylistCategories.Models;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class PlaylistCategoryGenresRepository : IPlaylistCategoryGenresRepository
    {

        private readonly AppContext _context;
        public PlaylistCategoryGenresRepository(IUnitOfWork uow)
        {
            // Both a null unit of work and one that is not an AppContext end in
            // ArgumentNullException.
            _context = uow as AppContext ?? throw new ArgumentNullException(nameof(uow));
        }

        /// <summary>
        /// Hands back the unawaited save task; the caller does not receive the generated GenreId.
        /// </summary>
        public Task CreateAsync(PlaylistCategoryModel dtoModel)
        {
            _context.PlaylistCategoryGenres.Add(new PlaylistCategoryGenre
            {
                Name = dtoModel.Name,
                CoverFileName = dtoModel.CoverFileName
            });
            return _context.SaveChangesAsync();
        }

        /// <summary>
        /// Maps GenreId to Id inside the query, so the conversion runs in the database and the
        /// results are not tracked.
        /// </summary>
        public Task<PlaylistCategoryModel[]> GetArrayAsync()
        {
            return _context.PlaylistCategoryGenres.Select(x => new PlaylistCategoryModel
            {
                Id = x.GenreId,
                CoverFileName = x.CoverFileName,
                Name = x.Name
            }).ToArrayAsync();
        }

        /// <summary>
        /// Looks the genre up by GenreId and copies it into a new model; an unknown id throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public async Task<PlaylistCategoryModel> GetAsync(int recordId)
        {
            var recordLoaded = await _context.PlaylistCategoryGenres.FindAsync(recordId);

            if (recordLoaded != null)
            {
                return new PlaylistCategoryModel()
                {
                    Id = recordLoaded.GenreId,
                    Name = recordLoaded.Name,
                    CoverFileName = recordLoaded.CoverFileName
                };
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(recordId));
            }
        }

        /// <summary>
        /// Removes the genre and saves at once; an unknown id throws rather than being treated as
        /// already deleted.
        /// </summary>
        public async Task RemoveAsync(int recordId)
        {
            var recordLoaded = await _context.PlaylistCategoryGenres.FindAsync(recordId);

            if (recordLoaded != null)
            {
                _context.PlaylistCategoryGenres.Remove(recordLoaded);
                await _context.SaveChangesAsync();
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(recordId));
            }
        }

        /// <summary>
        /// Sets the playlist's genres to exactly the listed ids: the current links are cleared and
        /// refilled, so an empty array unlinks all genres, unknown ids are ignored, and a missing
        /// playlist makes SingleAsync throw.
        /// </summary>
        public async Task SetPlaylistCategoryAsync(Guid playlistId, int[] categoryIds)
        {
            // Including the current genre links lets Clear remove them when the context is saved.
            var playlist = await _context.bundles.Include(x => x.PlaylistCategoriesGenres).SingleAsync(p => p.BundleID == playlistId);
            var playlistCategories = await _context.PlaylistCategoryGenres.Where(x => categoryIds.Contains(x.GenreId)).ToArrayAsync();

            playlist.PlaylistCategoriesGenres.Clear();
            foreach (var category in playlistCategories)
            {
                playlist.PlaylistCategoriesGenres.Add(category);
            }

            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Copies Name and CoverFileName onto the stored genre found by dtoModel.Id; a missing
        /// genre throws ArgumentOutOfRangeException.
        /// </summary>
        public async Task UpdateAsync(PlaylistCategoryModel dtoModel)
        {
            var recordLoaded = await _context.PlaylistCategoryGenres.FindAsync(dtoModel.Id);

            if (recordLoaded != null)
            {
                recordLoaded.Name = dtoModel.Name;
                recordLoaded.CoverFileName = dtoModel.CoverFileName;
                await _context.SaveChangesAsync();
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(dtoModel.Id));
            }
        }
    }
}
