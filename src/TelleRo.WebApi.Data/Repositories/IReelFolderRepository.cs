using TelleRo.Cms.EF.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides reel playlist folder data access.
    /// </summary>
    public interface IReelFolderRepository : IRepository<ReelPlaylistFolder>
    {
        /// <summary>
        /// Assigns the reel playlist to the folder.
        /// </summary>
        Task AddReelPlaylistToFolderAsync(ReelPlaylistFolderMap reelPlaylistFolderMap);

        /// <summary>
        /// Gets the reel playlist folders for the client.
        /// </summary>
        IEnumerable<ReelPlaylistFolderDto> GetClientFolders(Guid clientId, int parentId = 0);

        /// <summary>
        /// Gets the reel playlist folders by the user unique identifier.
        /// </summary>
        /// <param name="userId"> The user unique identifier. </param>
        /// <param name="childNodesToDelete">List of folder ids to remove.</param>
        /// <returns>
        /// List of the reel playlist folders.
        /// </returns>
        IQueryable<ReelPlaylistFolder> GetListByUserId(Guid userId, int[] childNodesToDelete);

        /// <summary>
        /// Gets the reel playlist folder mapping asynchronously.
        /// </summary>
        /// <param name="reelPlaylistId">
        /// Target reel playlist unique identifier.
        /// </param>
        Task<ReelPlaylistFolderMap> GetReelPlaylistFolderMappingAsync(Guid reelPlaylistId);

        /// <summary>
        /// Gets the map reel playlist to the reel playlist folder by the client unique identifier asynchronously.
        /// </summary>
        /// <param name="clientId">
        /// Target client unique identifier.
        /// </param>
        Task<Dictionary<int, IEnumerable<Guid>>> GetReelPlaylistFolderMappingsForClientAsync(Guid clientId);

        /// <summary>
        /// Gets the reel playlist folder mapping by the user unique identifier asynchronously.
        /// </summary>
        /// <param name="userId">
        /// Target user unique identifier.
        /// </param>
        /// <returns>
        /// List of grouped playlist ids by associated reel playlist folder.
        /// </returns>
        Task<Dictionary<int, IEnumerable<Guid>>> GetReelPlaylistFolderMappingsForUserAsync(Guid userId);

        /// <summary>
        /// Gets the reel playlist folders by the user unique identifier.
        /// </summary>
        /// <param name="userId"> The user unique identifier. </param>
        /// <param name="parentId">
        /// Parent folder identifier.
        /// Pass <c>0</c> to get root folders.
        /// </param>
        IEnumerable<ReelPlaylistFolderDto> GetUserFolders(Guid userId, int parentId = 0);

        /// <summary>
        /// Gets root reel playlist folder of the user.
        /// </summary>
        /// <param name="userId">
        /// Target user unique identifier.
        /// </param>
        /// <returns>
        /// Reel playlists root folder or <c>null</c> if user has no such folder.
        /// </returns>
        Task<ReelPlaylistFolderDto> GetUserRootFolderAsync(Guid userId);

        /// <summary>
        /// Removes reel playlist folder asynchronously.
        /// </summary>
        /// <param name="existingReelPlaylistFolderMapping">
        /// Mapping for folder to remove.
        /// </param>
        Task RemoveFolderMapAsync(ReelPlaylistFolderMap existingReelPlaylistFolderMapping);
    }
}
