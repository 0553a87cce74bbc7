using TelleRo.Cms.EF.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides tags repository.
    /// </summary>
    public interface ITagsRepository : IRepository<TagEntity>
    {
        /// <summary>
        /// Assigns tags to players asynchronously.
        /// </summary>
        /// <param name="tagIds">
        /// Tag ids to assign.
        /// </param>
        /// <param name="playerIds">
        /// Player ids to assign tags to.
        /// </param>
        Task AssignTagsToPlayersAsync (long[] tagIds, Guid[] playerIds);

        /// <summary>
        /// Assigns tags to playlists asynchronously.
        /// </summary>
        /// <param name="tagIds">
        /// Tag ids to assign.
        /// </param>
        /// <param name="playlistIds">
        /// Playlist ids to assign tags to.
        /// </param>
        Task AssignTagsToReelPlaylistsAsync (long[] tagIds, Guid[] playlistIds);

        /// <summary>
        /// Removes players tags mapping by player id values.
        /// </summary>
        void CleanPlayersTagsByPlayerIds(IReadOnlyCollection<Guid> playerIds);

        /// <summary>
        /// Removes player tags map by the player unique identifier.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        void CleanPlayerTagsByPlayerId(Guid playerId);

        /// <summary>
        /// Removes playlists tags map by the playlist unique identifier.
        /// </summary>
        /// <param name="reelPlaylistId">
        /// Target playlist unique identifier.
        /// </param>
        void CleanReelPlaylistTagsByReelPlaylistId(Guid reelPlaylistId);

        /// <summary>
        /// Removes playlist tags by playlist id values.
        /// </summary>
        void CleanReelPlaylistTagsByReelPlaylistIds(IReadOnlyCollection<Guid> reelPlaylistIds);

        /// <summary>
        /// Gets a list of all tags available for the specified client.
        /// </summary>
        /// <param name="clientId">
        /// Client unique identifier.
        /// </param>
        IQueryable<TagEntity> GetAvailableTagsByClientId(Guid clientId);

        /// <summary>
        /// Gets the players tags mapping.
        /// </summary>
        /// <param name="clientId">
        /// Client unique identifier.
        /// </param>
        /// <param name="playerIds">
        /// Target player unique identifiers.
        /// </param>
        /// <param name="tagIds">
        /// Tag identifiers.
        /// Pass <c>null</c> to get all the tags.
        /// </param>
        IQueryable<PlayerTagMap> GetPlayersTagsMapping(Guid clientId, Guid[] playerIds, long[] tagIds = null);

        /// <summary>
        /// Gets the playlists tags mapping.
        /// </summary>
        /// <param name="clientId">
        /// Client unique identifier.
        /// </param>
        /// <param name="playlistIds">
        /// Target playlist unique identifiers.
        /// </param>
        IQueryable<PlaylistTagMap> GetReelPlaylistsTagsMapping(Guid clientId, Guid[] playlistIds);

        /// <summary>
        /// Gets tag id for playlist asynchronously.
        /// </summary>
        /// <param name="reelPlaylistId">
        /// Target playlist unique identifier.
        /// </param>
        /// <param name="clientId">
        /// Target client unique identifier.
        /// </param>
        Task<long[]> GetReelPlaylistTagIdAsync(Guid reelPlaylistId, Guid clientId);

        /// <summary>
        /// Gets the reel playlist tags.
        /// </summary>
        /// <param name="reelPlaylistId">
        /// Target playlist unique identifier.
        /// </param>
        /// <param name="clientId">
        /// Target client unique identifier.
        /// </param>
        IQueryable<TagEntity> GetReelPlaylistTags(Guid reelPlaylistId, Guid clientId);

        /// <summary>
        /// Removes players tags mapping.
        /// </summary>
        /// <param name="existingPlayersTagsMapping">
        /// Mapping to remove.
        /// </param>
        Task RemovePlayersTagsMappingRangeAsync(PlayerTagMap[] existingPlayersTagsMapping);

        /// <summary>
        /// Removes playlists tags mapping.
        /// </summary>
        /// <param name="existingPlaylistsTagsMapping">
        /// Mapping to remove.
        /// </param>
        Task RemovePlaylistsTagsMappingRangeAsync(PlaylistTagMap[] existingPlaylistsTagsMapping);

        /// <summary>
        /// Removes tag by its identifier.
        /// </summary>
        /// <param name="clientId">
        /// Client unique identifier.
        /// </param>
        /// <param name="tagId">
        /// Tag identifier to remove.
        /// </param>
        void RemoveTagById(Guid clientId, long tagId);
    }
}
