using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Dto.Dal.Players.PlayerSettings;
using TelleRo.Cms.EF.Entities;
using TelleRo.Dto.Dal.CopyrightType;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class CopyrightRepository : BaseRepository<copyright_type_groups>, ICopyrightRepository
    {
        private readonly AppContext _context;

        public CopyrightRepository(IUnitOfWork uow) : base(uow)
        {
            // There is no check here: when the unit of work is not an AppContext, _context stays
            // null and each query below throws.
            _context = uow as AppContext;
        }

        public Task<DbPlayerCopyright> GetCopyrightGroupByCopyrightTypeIdAsync(System.Guid copyrightTypeId)
        {
            // Types with no matching group drop out of the join. The group of the first matching
            // row comes back, or null when no type has this id.
            return _context.copyright_types.Join(
                        _context.copyright_type_groups,
                        type => type.GroupId, 
                        grp => grp.Id, 
                        (type, grp) => new { type, grp })
                        .Where(h => h.type.CopyrightTypeId == copyrightTypeId)
                        .Select(h => new DbPlayerCopyright {Id =  h.grp.Id, Title = h.grp.Title})
                        .FirstOrDefaultAsync();
        }

        public Task<DbPlayerCopyright[]> GetCopyrightGroupsAsync()
        {
            return _context.copyright_type_groups.OrderBy(x => x.Order)
                .Select(x => new DbPlayerCopyright
                {
                    Id = x.Id,
                    Title = x.Title
                })
                .ToArrayAsync();
        }

        public async Task<System.Guid?> GetCopyrightTypeForPlayerByPlayerIdAsync(System.Guid playerId)
        {
            // SingleOrDefaultAsync gives null when no player matches, so the result is null. It
            // throws if two players share the id.
            var appPlayer = await _context.players.SingleOrDefaultAsync(x => x.PlayerID == playerId);
            
            return appPlayer?.CopyrightType;
        }

        public async Task<System.Guid?> GetCopyrightTypeForPlaylistByPlaylistIdAsync(System.Guid playlistId)
        {
            // Same rule as the player lookup: null when no settings row exists for the playlist,
            // and an exception on duplicate BundleID rows.
            var playlistSettings = await _context.bundle_settings.SingleOrDefaultAsync(x => x.BundleID == playlistId);
            
            return playlistSettings?.CopyrightType;
        }

        public async Task<IReadOnlyCollection<System.Guid>> GetCopyrightTypeIdByCopyrightTypeGroupIdsAsync(IReadOnlyCollection<System.Guid> copyrightFilter)
        {
            // Collects the ids of every type in the listed groups. Groups A{t1,t2} and B{t3} with
            // filter [A] give [t1,t2], and an empty filter gives an empty list.
            return (await _context.copyright_type_groups.Join(
                    _context.copyright_types,
                    g => g.Id, 
                    t => t.GroupId, 
                    (g, t) => new { g, t })
                .Where(h => copyrightFilter.Contains(h.g.Id))
                .Select(h => h.t.CopyrightTypeId)
                .ToListAsync()).AsReadOnly();
        }

        public async Task<IReadOnlyCollection<PlaylistCopyrightTypeMap>> GetPlaylistCopyrightTypeMapAsync(IEnumerable<System.Guid> playlistIds)
        {
            // Playlists without a bundle_settings row are absent from the map rather than mapped
            // to null.
            return (await _context.bundle_settings.Where(s => playlistIds.Contains(s.BundleID))
                .Select(s => new PlaylistCopyrightTypeMap
                {
                    PlaylistId = s.BundleID,
                    CopyrightTypeId = s.CopyrightType
                })
                .ToListAsync()).AsReadOnly();
        }
    }
}
