/*
 * Reads and stages changes to design rows and their per-track date limitation and URL records
 * through an Entity Framework 6 context that is also the unit of work. Queries go either through
 * the base class's GetRepositoryQueryable or straight to the context's sets. The remove, set and
 * clean methods only add, remove or modify tracked entities, so the changes take effect only after
 * the caller saves through the unit of work. Both GetDesigns overloads flag each design whose URN
 * matches a banned entry, run the query, and build DesignModel objects in memory.
 */
using TelleRo.Cms.Auth.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;
using TelleRo.Cms.EF.Entities.PlaylistTracks;
using TelleRo.Cms.Core.Extensions;
using Microsoft.Extensions.Logging;
using TelleRo.WebApi.Data.Models.Designs;
using System.Data.Entity;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class DesignRepository : BaseRepository<CoreDesign>, IDesignRepository
    {
        /// <summary>
        /// The same object as the unit of work: the constructor casts uow to AppContext, so any
        /// other IUnitOfWork implementation throws InvalidCastException here.
        /// </summary>
        private readonly AppContext _context;
        private readonly ILogger<DesignRepository> _logger;
        public DesignRepository(IUnitOfWork uow, ILogger<DesignRepository> logger)
            : base(uow)
        {
            _context = (AppContext)uow;
            _logger = logger;
        }

        /// <summary>
        /// Marks every design whose BundleID equals playlistId for deletion; with no match, nothing
        /// is staged.
        /// </summary>
        public void CleanPlaylistTracksByPlaylistId(Guid playlistId)
        {
            var playlistTracks = _context.coredesigns.Where(t => t.BundleID == playlistId);
            _context.coredesigns.RemoveRange(playlistTracks);
        }

        /// <summary>
        /// Each playlistext row is joined to its bundle and then to every design in that bundle,
        /// giving one row per design, so a player's count is the sum of designs over its entries.
        /// For example, two entries whose bundles hold 3 and 2 designs give 5. Players with no
        /// designs have no key in the dictionary.
        /// </summary>
        public Task<Dictionary<Guid, int>> CountTracksByPlayerIdAsync(IEnumerable<Guid> playerIds)
        {
            return GetRepositoryQueryable<playlistext>()
                .Join(GetRepositoryQueryable<Bundle>(), playlist => playlist.BundleID, jBundle => jBundle.BundleID, (playlist, jBundle) => new { playlist, jBundle })
                .Join(GetRepositoryQueryable<CoreDesign>(), h => h.jBundle.BundleID, jDesign => jDesign.BundleID, (h, jDesign) => h.playlist)
                .Where(x => playerIds.Contains(x.PlayerID))
                .GroupBy(x => x.PlayerID)
                .ToDictionaryAsync(x => x.Key, x => x.Count());
        }

        protected override Task<CoreDesign> FindCoreAsync(params object[] id)
        {
            // GetId<Guid> extracts the key from the params array; the query returns null when no
            // design has that DesignID.
            var designId = GetId<Guid>(id);
            return GetRepositoryQueryable<CoreDesign>().FirstOrDefaultAsync(b => b.DesignID == designId);
        }

        /// <summary>
        /// URN is stored as a string and compared with urn.ToString(), the lowercase hyphenated
        /// form. An empty bundleId searches all bundles, and with no ordering, any one of several
        /// matches may be returned.
        /// </summary>
        public Task<CoreDesign> FindByUrnAsync(Guid urn, Guid bundleId = default(Guid))
        {
            if(bundleId == default(Guid))
            {
                return GetRepositoryQueryable<CoreDesign>().FirstOrDefaultAsync(d => d.URN == urn.ToString());
            }
            else
            {
                return GetRepositoryQueryable<CoreDesign>().FirstOrDefaultAsync(d => d.BundleID == bundleId && d.URN == urn.ToString());
            }
        }
        public Task<CoreDesign[]> GetByUrnAsync(Guid urn)
        {
            return _context.coredesigns
                .Where(x => x.URN == urn.ToString())
                .ToArrayAsync();
        }

        public Task<CoreDesign[]> GetByUrnAsync(string[] urns)
        {
            // Distinct drops duplicate rows; an empty urns array gives an empty result.
            return _context.coredesigns
                .Where(x => urns.Contains(x.URN))
                .Distinct()
                .ToArrayAsync();
        }

        public IQueryable<CoreDesign> GetCoreDesigns(Guid bundleId, Guid clientId)
        {
            return GetRepositoryQueryable<CoreDesign>().Where(design => design.BundleID == bundleId);
        }

        public IQueryable<DesignModel> GetDesigns(IUser user, Guid playerId)
        {
            // With a player id, only that player's bans count; with Guid.Empty, bans of every
            // player whose ClientID equals the user's client count.
            IQueryable<designsbanned> bannedDesigns;
            if (playerId != Guid.Empty)
            {
                bannedDesigns = GetRepositoryQueryable<designsbanned>().Where(banned => banned.PlayerID == playerId);
            }
            else
            {
                bannedDesigns = GetRepositoryQueryable<designsbanned>().Join(GetRepositoryQueryable<player>(), banned => banned.PlayerID, player => player.PlayerID, (banned, player) => new { banned, player })
                    .Where(h => h.player.ClientID == user.ClientId)
                    .Select(h => h.banned);
            }
            bannedDesigns.ToList();

            // Only designs in the user's client's bundles are kept. GroupJoin on URN sets
            // IsOwnBanned when at least one banned row shares the URN. ToList runs the query in
            // the database, and the projection then runs in memory, where the ToGuid extension can
            // be called. The returned queryable is LINQ to Objects, so further filters do not
            // reach the database.
            return GetRepositoryQueryable<CoreDesign>()
                .Join(GetRepositoryQueryable<Bundle>().Where(bundle => bundle.ClientId == user.ClientId), design => design.BundleID, bundle => bundle.BundleID, (design, bundle) => design)
                .GroupJoin(bannedDesigns, design => design.URN, banned => banned.URN, (design, bannedItems) => new { design, IsOwnBanned = bannedItems.Any() })
                .ToList()
                .Select(x => new DesignModel
                {
                    DesignId = x.design.DesignID,
                    BundleOrder = x.design.BundleOrder,
                    URN = x.design.URN.ToGuid().Value,
                    DurationMs = x.design.DurationMs,
                    CheckSum = x.design.Checksum,
                    Added = x.design.Added,
                    IsOwnBanned = x.IsOwnBanned
                })
                .AsQueryable();
        }

        public IQueryable<DesignModel> GetDesigns(Guid[] bundleIdsArray, Guid clientId, Guid playerId)
        {
            IQueryable<designsbanned> bannedDesigns;
            if (playerId != Guid.Empty)
            {
                bannedDesigns = GetRepositoryQueryable<designsbanned>().Where(banned => banned.PlayerID == playerId);
            }
            else
            {
                bannedDesigns = GetRepositoryQueryable<designsbanned>().Join(GetRepositoryQueryable<player>(), banned => banned.PlayerID, player => player.PlayerID, (banned, player) => new { banned, player })
                    .Where(h => h.player.ClientID == clientId)
                    .Select(h => h.banned);
            }

            // Unlike the IUser overload, bundles are not filtered by client. The filter keeps
            // designs whose BundleID is in bundleIdsArray, so an empty array yields no designs.
            return GetRepositoryQueryable<CoreDesign>()
                .GroupJoin(bannedDesigns, design => design.URN, banned => banned.URN, (design, bannedItems) => new { design, bannedItems })
                .Where(h => bundleIdsArray.Contains(h.design.BundleID))
                .Select(h => new { h.design, IsOwnBanned = h.bannedItems.Any() })
                .ToList()
                .Select(x => new DesignModel
                {
                    DesignId = x.design.DesignID,
                    BundleOrder = x.design.BundleOrder,
                    URN = x.design.URN.ToGuid().Value,
                    DurationMs = x.design.DurationMs,
                    CheckSum = x.design.Checksum,
                    Added = x.design.Added,
                    IsOwnBanned = x.IsOwnBanned
                })
                .AsQueryable();
        }

        public Task<CoreDesign> GetReelTrackByPlaylistIdAsync(Guid playlistId)
        {
            // Returns an arbitrary design of the bundle, because no order is applied, or null for
            // an empty bundle.
            return GetRepositoryQueryable<CoreDesign>().FirstOrDefaultAsync(d => d.BundleID == playlistId);
        }

        public void RemoveTrackLimititaions(Guid trackId)
        {
            // SingleOrDefault throws if more than one limitation row has this TrackId; with none,
            // nothing is removed.
            var trackLimitations = _context.PlaylistTrackLimitations.SingleOrDefault(t => t.TrackId == trackId);
            if (trackLimitations != null)
            {
                _context.PlaylistTrackLimitations.Remove(trackLimitations);
            }
        }

        public void SetTrackLimitations(Guid trackId, DateTime dateFrom, DateTime dateTo)
        {
            // Inserts a limitation row when none exists for the track, otherwise overwrites both
            // dates on the tracked row. Either way, the change is stored only when the context
            // saves.
            var trackLimitations = _context.PlaylistTrackLimitations.SingleOrDefault(t => t.TrackId == trackId);
            if (trackLimitations == null)
            {
                trackLimitations = new PlaylistTrackLimitations { DateFrom = dateFrom, DateTo = dateTo, TrackId = trackId };
                _context.PlaylistTrackLimitations.Add(trackLimitations);
            }
            else
            {
                trackLimitations.DateTo = dateTo;
                trackLimitations.DateFrom = dateFrom;
            }
        }
        public void SetTrackUrl(Guid trackId, string url)
        {
            // Same insert-or-update pattern for the track's URL, with the same single-row rule.
            var trackUrl = _context.PlaylistTrackUrlEntities.SingleOrDefault(t => t.TrackId == trackId);
            if (trackUrl == null)
            {
                trackUrl = new PlaylistTrackUrlEntity { Url = url, TrackId = trackId };
                _context.PlaylistTrackUrlEntities.Add(trackUrl);
            }
            else
            {
                trackUrl.Url = url;
            }
        }
    }
}
