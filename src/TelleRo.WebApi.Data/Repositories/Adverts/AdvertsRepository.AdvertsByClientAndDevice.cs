/*
 * Loads reel adverts as DbAdvert arrays, either for a client or for one player device. Each method
 * narrows bundles by archived state from BundleListOptions and inner-joins them to coredesigns for
 * track data. The database query projects only the needed columns, and the mapping to DbAdvert
 * runs in memory after materialising. Schedules and Tags are always returned as empty arrays.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Dto;
using TelleRo.Cms.Auth;
using TelleRo.Cms.Dto.Dal.Adverts;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.Players;

namespace TelleRo.WebApi.Data.Repositories.Adverts
{
    public partial class AdvertsRepository
    {
        /// <summary>
        /// Only bundles with IsReel true for the given client are kept. Because the coredesigns
        /// join is inner, a bundle with no coredesign row is dropped, and one with two rows yields
        /// two adverts.
        /// </summary>
        public async Task<DbAdvert[]> GetAdvertsByClientForPlayerAsync(Guid clientId, BundleListOptions listOptions)
        {
            // get data
            IQueryable<Bundle> query = _context.bundles;
            // Any option value other than the three cases leaves the query unfiltered, just like
            // All.
            switch (listOptions)
            {
                case BundleListOptions.All:
                    break;
                case BundleListOptions.Archived:
                    query = _context.bundles.Where(x => x.Archived);
                    break;
                case BundleListOptions.Active:
                    query = _context.bundles.Where(x => x.Archived == false);
                    break;
            }

            // A null DurationMs becomes 0, so such adverts get a zero Duration after mapping.
            var bundles = await query
                .Join(_context.coredesigns, p => p.BundleID, t => t.BundleID, (p, t) => new { p, t })
                .Where(x => x.p.IsReel == true && x.p.ClientId == clientId)
                .Select(x => new
                {
                    x.p.Added,
                    x.p.Updated,
                    DurationMs = x.t.DurationMs ?? 0,
                    Id = x.p.BundleID,
                    IsArchived = x.p.Archived,
                    x.p.Name,
                    x.t.TrackName,
                    Urn = x.t.URN,
                    x.p.Video,

                })
                .ToArrayAsync();

            // map data
            return bundles.Select(x => new Cms.Dto.Dal.Adverts.DbAdvert
            {
                Added = x.Added,
                Updated = x.Updated,
                Duration = TimeSpan.FromMilliseconds(x.DurationMs),
                Id = x.Id,
                IsArchived = x.IsArchived,
                Name = x.Name,
                Schedules = new DbMixedAdvertSchedule[0],
                Tags = new Cms.Dto.Dal.Tags.DbTag[0],
                TrackName = x.TrackName,
                Urn = x.Urn,
                Video = x.Video,
            }).ToArray();
        }

        /// <summary>
        /// Runs two database round trips: first the player's playlist ids, then the adverts. Unlike
        /// the client method, this one applies no IsReel or ClientId condition.
        /// </summary>
        public async Task<DbAdvert[]> GetAdvertsByDeviceForPlayerAsync(Guid playerId, BundleListOptions listOptions)
        {
            // get additional ids
            var playerPlaylistIds = await _context.playerplaylists
                .Where(x => x.PlayerId == playerId)
                .Select(x => x.PlaylistID)
                .ToArrayAsync();

            // get data
            var query = _context.bundles.Where(x => x.PlayerId == playerId);

            // These filters stack on the PlayerId filter, so Active means bundles of this player
            // whose Archived is false.
            switch (listOptions)
            {
                case BundleListOptions.All:
                    break;
                case BundleListOptions.Archived:
                    query = query.Where(x => x.Archived);
                    break;
                case BundleListOptions.Active:
                    query = query.Where(x => x.Archived == false);
                    break;
            }

            // The first join links each advert bundle to the bundle row named by its PlaylistID,
            // which gives PlaylistName. Contains then keeps only playlists assigned to the player.
            // If the player has no playlist rows, nothing is returned.
            var adverts = await query
                .Join(_context.bundles, p => p.PlaylistID, t => t.BundleID, (p, t) => new { p, t })
                .Where(x => playerPlaylistIds.Contains(x.t.BundleID))
                .Join(_context.coredesigns, p => p.p.BundleID, t => t.BundleID, (p, t) => new { p, t })
                .Select(x => new
                {
                    x.p.p.Added,
                    PlaylistName = x.p.t.Name,
                    x.p.p.Updated,
                    DurationMs = x.t.DurationMs ?? 0,
                    Id = x.p.p.BundleID,
                    IsArchived = x.p.p.Archived,
                    x.p.p.Name,
                    x.t.TrackName,
                    x.t.URN,
                    x.p.p.Video,

                })
                .ToArrayAsync();

            // PlaylistName is filled here but not in the client method, where it stays at its
            // default.
            return adverts.Select(x => new DbAdvert
            {
                Added = x.Added,
                PlaylistName = x.PlaylistName,
                Updated = x.Updated,
                Duration = TimeSpan.FromMilliseconds(x.DurationMs),
                Id = x.Id,
                IsArchived = x.IsArchived,
                Name = x.Name,
                Schedules = new DbMixedAdvertSchedule[0],
                Tags = new Cms.Dto.Dal.Tags.DbTag[0],
                TrackName = x.TrackName,
                Urn = x.URN,
                Video = x.Video,
            }).ToArray();
        }
    }
}
