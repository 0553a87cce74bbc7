using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelleRo.Cms.Dto.Dal.Players.PlayerSettings;
using TelleRo.Cms.EF.Entities;
using TelleRo.Dto.Dal.CopyrightType;

namespace TelleRo.WebApi.Data.Repositories
{
    public interface ICopyrightRepository : IRepository<copyright_type_groups>
    {
        Task<DbPlayerCopyright> GetCopyrightGroupByCopyrightTypeIdAsync(Guid copyrightTypeId);

        Task<DbPlayerCopyright[]> GetCopyrightGroupsAsync();

        /// <summary>
        /// The result is a nullable Guid, so callers must handle null for both the player and
        /// playlist lookups.
        /// </summary>
        Task<Guid?> GetCopyrightTypeForPlayerByPlayerIdAsync(Guid playerId);

        Task<Guid?> GetCopyrightTypeForPlaylistByPlaylistIdAsync(Guid playlistId);

        Task<IReadOnlyCollection<Guid>> GetCopyrightTypeIdByCopyrightTypeGroupIdsAsync(IReadOnlyCollection<Guid> copyrightFilter);

        Task<IReadOnlyCollection<PlaylistCopyrightTypeMap>> GetPlaylistCopyrightTypeMapAsync(IEnumerable<Guid> playlistIds);
    }
}
