/*
 * Manages playlist business-type categories directly on the AppContext. It creates, lists,
 * fetches, updates and deletes them by integer id, saving immediately each time. It also replaces
 * the categories linked to a playlist, which is stored as a bundle. A missing record is reported
 * as ArgumentOutOfRangeException rather than null.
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
    public class PlaylistCategoryBuisnessTypesRepository : IPlaylistCategoryBuisnessTypesRepository
    {

        private readonly AppContext _context;
        public PlaylistCategoryBuisnessTypesRepository(IUnitOfWork uow)
        {
            // A unit of work that is not an AppContext is rejected with the same
            // ArgumentNullException as a null one.
            _context = uow as AppContext ?? throw new ArgumentNullException(nameof(uow));
        }

        /// <summary>
        /// Returns the SaveChangesAsync task without awaiting it; the id given to the new record is
        /// not returned to the caller.
        /// </summary>
        public Task CreateAsync(PlaylistCategoryModel dtoModel)
        {
            _context.PlaylistCategoryBuisnessTypes.Add(new PlaylistCategoryBuisnessType
            {
                Name = dtoModel.Name,
                CoverFileName = dtoModel.CoverFileName
            });
            return _context.SaveChangesAsync();
        }

        /// <summary>
        /// The projection runs in the database, so the returned models are detached copies and not
        /// tracked entities.
        /// </summary>
        public Task<PlaylistCategoryModel[]> GetArrayAsync()
        {
            return _context.PlaylistCategoryBuisnessTypes.Select(x => new PlaylistCategoryModel
            {
                Id = x.Id,
                CoverFileName = x.CoverFileName,
                Name = x.Name
            }).ToArrayAsync();
        }

        /// <summary>
        /// FindAsync looks up by primary key, checking entities already tracked by the context
        /// before querying.
        /// </summary>
        public async Task<PlaylistCategoryModel> GetAsync(int recordId)
        {
            var recordLoaded = await _context.PlaylistCategoryBuisnessTypes.FindAsync(recordId);

            if (recordLoaded != null)
            {
                return new PlaylistCategoryModel()
                {
                    Id = recordLoaded.Id,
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
        /// Deletes by primary key and saves; an unknown id throws instead of being ignored.
        /// </summary>
        public async Task RemoveAsync(int recordId)
        {
            var recordLoaded = await _context.PlaylistCategoryBuisnessTypes.FindAsync(recordId);

            if (recordLoaded != null)
            {
                _context.PlaylistCategoryBuisnessTypes.Remove(recordLoaded);
                await _context.SaveChangesAsync();
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(recordId));
            }
        }

        /// <summary>
        /// Replaces the playlist's whole category set: the links are loaded, cleared and refilled,
        /// so an empty array removes all of them. Ids matching no category are dropped silently,
        /// and SingleAsync throws if no bundle has playlistId.
        /// </summary>
        public async Task SetPlaylistCategoryAsync(Guid playlistId, int[] categoryIds)
        {
            // Loads the existing links together with the playlist so that Clear removes them on
            // save.
            var playlist = await _context.bundles.Include(x => x.PlaylistCategoriesBuisnessTypes).SingleAsync(p => p.BundleID == playlistId);
            var playlistCategories = await _context.PlaylistCategoryBuisnessTypes.Where(x => categoryIds.Contains(x.Id)).ToArrayAsync();

            playlist.PlaylistCategoriesBuisnessTypes.Clear();
            foreach (var category in playlistCategories)
            {
                playlist.PlaylistCategoriesBuisnessTypes.Add(category);
            }

            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Only Name and CoverFileName change; dtoModel.Id selects the record and a missing one
        /// throws.
        /// </summary>
        public async Task UpdateAsync(PlaylistCategoryModel dtoModel)
        {
            var recordLoaded = await _context.PlaylistCategoryBuisnessTypes.FindAsync(dtoModel.Id);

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
