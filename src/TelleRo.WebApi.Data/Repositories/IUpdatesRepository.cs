using System;
using System.Threading.Tasks;
using TelleRo.Cms.Dto.Dal;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides player updates repository methods.
    /// </summary>
    public interface IUpdatesRepository
    {
        /// <summary>
        /// Gets player updates info asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Player id to get updates for.
        /// </param>
        Task<DbPlayerDataUpdates> GetPlayerUpdatesAsync(Guid playerId);

        /// <summary>
        /// Update PC backoffice settings timestamp asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        Task UpdatePcSettingsUpdatedAsync(Guid playerId);

        /// <summary>
        /// Update UI template change timestamp asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        Task UpdatePcUiTeplateUpdatedAsync(Guid playerId);

        /// <summary>
        /// Update player settings change timestamp asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        Task UpdatePlayerSettingsUpdatedAsync(Guid playerId);

        /// <summary>
        /// Update playlists change timestamp asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        Task UpdatePlaylistsUpdatedAsync(Guid playerId);

        /// <summary>
        /// Update reel playlists change timestamp asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        Task UpdateReelPlaylistsUpdatedAsync(Guid playerId);

        /// <summary>
        /// Update special playlists change timestamp asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target playlist player unique identifier.
        /// </param>
        Task UpdateSpecialPlaylistsUpdatedAsync(Guid playerId);

        /// <summary>
        /// Update player survey change timestamp asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        Task UpdateSurveyUpdatedAsync(Guid playerId);
    }
}
