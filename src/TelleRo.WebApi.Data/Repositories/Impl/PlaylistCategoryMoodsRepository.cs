/*
 * Manages playlist category moods, mapping each entity to and from PlaylistCategoryModel, and
 * replaces the set of moods attached to a playlist. Every write saves immediately through the
 * shared context. Lookups by id throw ArgumentOutOfRangeException when no row matches.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.PlaylistCategories.Models;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class PlaylistCategoryMoodsRepository : IPlaylistCategoryMoodsRepository
    {
        private readonly AppContext _context;

        public PlaylistCategoryMoodsRepository(IUnitOfWork uow)
        {
            // Because of the "as" cast, a unit of work that is not an AppContext is reported as
            // ArgumentNullException, just like a null one.
            _context = uow as AppContext ?? throw new ArgumentNullException(nameof(uow));
        }

        public Task CreateAsync(PlaylistCategoryModel dtoModel)
        {
            // Id is not copied from the model; the store assigns it on save.
            _context.PlaylistCategoryMoods.Add(new PlaylistCategoryMood()
            {
                Name = dtoModel.Name,
                CoverFileName = dtoModel.CoverFileName
            });

            return _context.SaveChangesAsync();
        }

        public Task<PlaylistCategoryModel[]> GetArrayAsync()
        {
            return _context.PlaylistCategoryMoods.Select(x => new PlaylistCategoryModel()
            {
                Id = x.Id,
                CoverFileName = x.CoverFileName,
                Name = x.Name
            }).ToArrayAsync();
        }

        public async Task<PlaylistCategoryModel> GetAsync(int recordId)
        {
            // FindAsync returns an already tracked entity without querying, otherwise it loads the
            // row by primary key.
            PlaylistCategoryMood record = await _context.PlaylistCategoryMoods.FindAsync(recordId);

            if (record != null)
            {
                return new PlaylistCategoryModel()
                {
                    Id = record.Id,
                    Name = record.Name,
                    CoverFileName = record.CoverFileName
                };
            }

            throw new ArgumentOutOfRangeException(nameof(recordId));
        }

        public async Task RemoveAsync(int recordId)
        {
            PlaylistCategoryMood record = await _context.PlaylistCategoryMoods.FindAsync(recordId);

            if (record != null)
            {
                _context.PlaylistCategoryMoods.Remove(record);
                await _context.SaveChangesAsync();
                return;
            }

            throw new ArgumentOutOfRangeException(nameof(recordId));
        }

        public async Task SetPlaylistCategoryAsync(Guid playlistId, int[] categoryIds)
        {
            // SingleAsync throws when no bundle has this id. Include loads the current links, so
            // the Clear below really removes the existing ones.
            Bundle playlist = await _context
                .bundles
                .Include(x => x.PlaylistCategoriesMoods)
                .SingleAsync(p => p.BundleID == playlistId);
                
            // Ids that match no mood are dropped silently, and an empty array leaves the playlist
            // with no moods after the Clear.
            PlaylistCategoryMood[] categories = await _context.PlaylistCategoryMoods.Where(x => categoryIds.Contains(x.Id)).ToArrayAsync();
                
            playlist.PlaylistCategoriesMoods.Clear();

            foreach (PlaylistCategoryMood category in categories)
            {
                playlist.PlaylistCategoriesMoods.Add(category);
            }

            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Only Name and CoverFileName are overwritten; the Id serves purely as the lookup key.
        /// </summary>
        public async Task UpdateAsync(PlaylistCategoryModel dtoModel)
        {
            PlaylistCategoryMood record = await _context.PlaylistCategoryMoods.FindAsync(dtoModel.Id);

            if (record != null)
            {
                record.Name = dtoModel.Name;
                record.CoverFileName = dtoModel.CoverFileName;

                await _context.SaveChangesAsync();
                return;
            }

            throw new ArgumentOutOfRangeException(nameof(dtoModel.Id));
        }
    }
}
