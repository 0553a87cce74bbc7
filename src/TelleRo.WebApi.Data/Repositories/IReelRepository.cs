using TelleRo.Cms.EF.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides reel data access. Reels can be looked up and cleared either by bundle or by player.
    /// The range overload clears reels for every player id in the list. Copying takes the reels to
    /// add together with both the source and the destination player ids.
    /// </summary>
    public interface IReelRepository : IRepository<reel>
    {
        /// <summary>
        /// Gets reels for the bundle asynchronously.
        /// </summary>
        /// <param name="bundleId">
        /// Target playlist unique identifier.
        /// </param>
        Task<IEnumerable<reel>> GetAsync(Guid bundleId);

        /// <summary>
        /// Remove reels by bundle id asynchronously.
        /// </summary>
        /// <param name="bundleId">
        /// Bundle id.
        /// </param>
        Task ClearByBundleAsync(Guid bundleId);

        /// <summary>
        /// Remove reels by player id asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Player id.
        /// </param>
        Task ClearByPlayerAsync(Guid playerId);

        /// <summary>
        /// Remove reels by player id.
        /// </summary>
        /// <param name="playerIds">Player id list.</param>
        Task ClearByPlayerRangeAsync(List<Guid> playerIds);

        /// <summary>
        /// Copy reels to player asynchronously.
        /// </summary>
        /// <param name="reelsToAdd">
        /// Reels to add.
        /// </param>
        /// <param name="srcPlayerId">
        /// Source player id.
        /// </param>
        /// <param name="dstPlayerId">
        /// Destination player id.
        /// </param>
        Task CopyReelsAsync(List<reel> reelsToAdd, Guid srcPlayerId, Guid dstPlayerId);

        /// <summary>
        /// Gets the reels for the player asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Player unique identifier.
        /// </param>
        Task<IEnumerable<reel>> FindAllForPlayerAsync(Guid playerId);
    }
}
