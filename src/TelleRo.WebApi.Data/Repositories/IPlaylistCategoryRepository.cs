/*
 * Declares data access for playlist categories: create, list, get, update and remove by integer
 * record id, plus assigning category ids to a playlist. It does not inherit the generic
 * IRepository base.
 */
using System.Threading.Tasks;
using TelleRo.WebApi.Data.PlaylistCategories.Models;
using System;

namespace TelleRo.WebApi.Data.Repositories
{
    public interface IPlaylistCategoryRepository
    {
        Task CreateAsync(PlaylistCategoryModel dtoModel);

        Task<PlaylistCategoryModel[]> GetArrayAsync();

        Task<PlaylistCategoryModel> GetAsync(int recordId);

        Task RemoveAsync(int recordId);

        Task SetPlaylistCategoryAsync(Guid playlistId, int[] categoryIds);

        Task UpdateAsync(PlaylistCategoryModel dtoModel);
    }
}
