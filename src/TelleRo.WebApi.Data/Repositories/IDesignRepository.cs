/*
 * Contract for CoreDesign data: lookups by urn as a Guid or as strings, per-player track counts,
 * design projections for a user or a bundle set, and edits to track urls and date limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.Designs;

namespace TelleRo.WebApi.Data.Repositories
{
    public interface IDesignRepository : IRepository<CoreDesign>
    {
        void CleanPlaylistTracksByPlaylistId(Guid playlistId);

        Task<Dictionary<Guid, int>> CountTracksByPlayerIdAsync(IEnumerable<Guid> playerIds);

        /// <summary>
        /// bundleId defaults to Guid.Empty when omitted.
        /// </summary>
        Task<CoreDesign> FindByUrnAsync(Guid urn, Guid bundleId = default(Guid));

        Task<CoreDesign[]> GetByUrnAsync(Guid urn);

        Task<CoreDesign[]> GetByUrnAsync(string[] urns);

        /// <summary>
        /// Returns an IQueryable, so nothing runs until the caller enumerates it, and further
        /// filters compose into the same query.
        /// </summary>
        IQueryable<CoreDesign> GetCoreDesigns(Guid bundleId, Guid clientId);

        IQueryable<DesignModel> GetDesigns(IUser user, Guid playerId);

        IQueryable<DesignModel> GetDesigns(Guid[] bundleIdsArray, Guid clientId, Guid playerId);

        Task<CoreDesign> GetReelTrackByPlaylistIdAsync(Guid playlistId);

        void RemoveTrackLimititaions(Guid trackId);

        void SetTrackLimitations(Guid trackId, DateTime dateFrom, DateTime dateTo);

        void SetTrackUrl(Guid trackId, string url);
    }
}
