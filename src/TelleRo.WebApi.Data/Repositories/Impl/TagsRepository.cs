/*
 * Stores and queries the links between tags and players, the links between tags and reel
 * playlists, and the tags themselves, all through the database context taken from the unit of
 * work. The Assign methods and the bulk Remove...Async methods change the context and save at
 * once. The Clean methods and RemoveTagById only mark entities for deletion, so a later save on
 * the same unit of work is needed to make those deletions happen. The query methods return
 * deferred queries, scoped to one client by joining to the owning player, bundle or tag.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    /// <summary>
    /// Database communication for tags.
    /// </summary>
    public class TagsRepository : BaseRepository<TagEntity>, ITagsRepository
    {
        /// <summary>
        /// Same object as the unit of work passed in, so changes marked here are saved by any
        /// SaveChanges call on that unit of work.
        /// </summary>
        private readonly TelleRo.Cms.EF.Entities.AppContext _context;

        public TagsRepository(IUnitOfWork uow) : base(uow)
        {
            // Throws ArgumentNullException both when uow is null and when it is some other
            // IUnitOfWork that is not this context type.
            _context = uow as TelleRo.Cms.EF.Entities.AppContext ?? throw new ArgumentNullException(nameof(uow));
        }

        /// <summary>
        /// Builds one mapping for every tag and player pair, for example 2 tags and 3 players give
        /// 6 rows; duplicate ids in either array produce duplicate rows.
        /// </summary>
        public Task AssignTagsToPlayersAsync(long[] tagIds, Guid[] playerIds)
        {
            var playersTagsMapping = new List<PlayerTagMap>();

            foreach (var tagId in tagIds)
            {
                var mapping = playerIds.Select(x => new PlayerTagMap { PlayerId = x, TagId = tagId }).ToArray();
                playersTagsMapping.AddRange(mapping);
            }

            _context.PlayerTagMaps.AddRange(playersTagsMapping);

            // The returned task completes when the added rows are saved, together with any other
            // pending changes in the shared context.
            return _context.SaveChangesAsync();
        }

        public Task AssignTagsToReelPlaylistsAsync(long[] tagIds, Guid[] playlistIds)
        {
            var playsitsTagsMapping = new List<PlaylistTagMap>();

            foreach (var tagId in tagIds)
            {
                var mapping = playlistIds.Select(x => new PlaylistTagMap { PlaylistId = x, TagId = tagId }).ToArray();
                playsitsTagsMapping.AddRange(mapping);
            }

            _context.PlaylistTagMaps.AddRange(playsitsTagsMapping);

            return _context.SaveChangesAsync();
        }

        /// <summary>
        /// Only marks the matching rows as deleted; nothing is written until the context is saved.
        /// </summary>
        public void CleanPlayersTagsByPlayerIds(IReadOnlyCollection<Guid> playerIds)
        {
            // The Contains call is translated into an SQL IN list; an empty collection matches no
            // rows, so nothing is removed.
            var mapping = _context.PlayerTagMaps.Where(m => playerIds.Contains(m.PlayerId));

            _context.PlayerTagMaps.RemoveRange(mapping);
        }

        /// <summary>
        /// Clean the PlayerTagMapping from the tags for the selected <paramref name="playerId"/>.
        /// </summary>
        /// <param name="playerId">An id of the player for which TagMappings will be removed.</param>
        public void CleanPlayerTagsByPlayerId(Guid playerId)
        {
            var oldPlayerTags = _context.PlayerTagMaps.Where(m => playerId == m.PlayerId);

            _context.PlayerTagMaps.RemoveRange(oldPlayerTags);
        }

        public void CleanReelPlaylistTagsByReelPlaylistId(Guid reelPlaylistId)
        {
            var mapping = _context.PlaylistTagMaps.Where(m => reelPlaylistId == m.PlaylistId);

            _context.PlaylistTagMaps.RemoveRange(mapping);
        }

        public void CleanReelPlaylistTagsByReelPlaylistIds(IReadOnlyCollection<Guid> reelPlaylistIds)
        {
            var mapping = _context.PlaylistTagMaps.Where(m => reelPlaylistIds.Contains(m.PlaylistId));

            _context.PlaylistTagMaps.RemoveRange(mapping);
        }

        public IQueryable<TagEntity> GetAvailableTagsByClientId(Guid clientId)
        {
            return _context.Tags.Where(x => x.ClientId == clientId);
        }

        /// <summary>
        /// Keeps only mappings whose player belongs to clientId and is listed in playerIds, so ids
        /// from another client are ignored.
        /// </summary>
        public IQueryable<PlayerTagMap> GetPlayersTagsMapping(Guid clientId, Guid[] playerIds, long[] tagIds = null)
        {
            var query = _context.PlayerTagMaps
                                .Join(_context.players,
                                    map => map.PlayerId,
                                    p => p.PlayerID,
                                    (map, p) => new { map, p })
                                .Where(h => h.p.ClientID == clientId && playerIds.Contains(h.map.PlayerId))
                                .Select(h => h.map);

            // A null tagIds means no tag filter at all, but an empty array filters out every row.
            if (tagIds != null)
            {
                query = query.Where(x => tagIds.Contains(x.TagId));
            }

            return query;
        }

        /// <summary>
        /// Unlike the player version, this also requires the joined bundle to be a reel (IsReel).
        /// </summary>
        public IQueryable<PlaylistTagMap> GetReelPlaylistsTagsMapping(Guid clientId, Guid[] reelPlaylistIds)
        {
            return _context.PlaylistTagMaps.Join(
                    _context.bundles,
                    map => map.PlaylistId,
                    p => p.BundleID,
                    (map, p) => new { map, p })
                .Where(h => h.p.ClientId == clientId && h.p.IsReel && reelPlaylistIds.Contains(h.map.PlaylistId))
                .Select(h => h.map);
        }

        /// <summary>
        /// Client scoping goes through the tag's ClientId, not the playlist's owner, and the query
        /// runs when the task is awaited.
        /// </summary>
        public Task<long[]> GetReelPlaylistTagIdAsync(Guid reelPlaylistId, Guid clientId)
        {
            return _context.PlaylistTagMaps
                           .Join(_context.Tags,
                               pt => pt.TagId,
                               t => t.Id,
                               (pt, t) => new { pt, t })
                           .Where(h => h.pt.PlaylistId == reelPlaylistId && h.t.ClientId == clientId)
                           .Select(h => h.t.Id)
                           .ToArrayAsync();
        }

        public IQueryable<TagEntity> GetReelPlaylistTags(Guid reelPlaylistId, Guid clientId)
        {
            return _context.PlaylistTagMaps
                .Join(_context.Tags,
                    pt => pt.TagId,
                    t => t.Id,
                    (pt, t) => new { pt, t })
                .Where(h => h.pt.PlaylistId == reelPlaylistId && h.t.ClientId == clientId)
                .Select(h => h.t);
        }

        /// <summary>
        /// The rows must be entities the context can remove, such as those returned by
        /// GetPlayersTagsMapping, and the save commits them together with any other pending
        /// changes.
        /// </summary>
        public Task RemovePlayersTagsMappingRangeAsync(PlayerTagMap[] existingPlayersTagsMapping)
        {
            _context.PlayerTagMaps.RemoveRange(existingPlayersTagsMapping);
            return _context.SaveChangesAsync();
        }

        public Task RemovePlaylistsTagsMappingRangeAsync(PlaylistTagMap[] existingPlaylistsTagsMapping)
        {
            _context.PlaylistTagMaps.RemoveRange(existingPlaylistsTagsMapping);
            return _context.SaveChangesAsync();
        }

        public void RemoveTagById(Guid clientId, long tagId)
        {
            // Matching on both clientId and tagId means a tag owned by another client is treated
            // as not found and left alone; SingleOrDefault throws if more than one row matches.
            var tag = _context.Tags.Where(t => t.ClientId == clientId && t.Id == tagId).SingleOrDefault();

            if (tag != null)
            {
                // Marked for deletion only; the caller must save the unit of work.
                _context.Tags.Remove(tag);
            }
        }
    }
}
