/*
 * Lists the reel bundles that are linked to one player, either directly or through any of four
 * kinds of advert schedule. The first query gathers the player's playlist ids and runs to an array
 * before the second query starts. That array then filters the reel bundles, which are joined to
 * their design rows and optionally narrowed by archive state. Each matching row is then copied
 * into a DbAdvert that has empty schedules and tags.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Dto.Dal.Adverts;
using TelleRo.WebApi.Data.Models.Players;
using Microsoft.Extensions.Logging;
using TelleRo.Cms.EF.Entities;

namespace TelleRo.WebApi.Data.Repositories.Adverts
{
    public partial class AdvertsRepository 
    {
        public async Task<DbAdvert[]> GetAdvertsForPlayer(Guid playerId, BundleListOptions listOptions)
        {
            // Five id sources are merged with Concat, and Distinct removes repeats, so a playlist
            // reached both by reel and by schedule appears once. Each schedule branch joins its
            // player map to the schedule on ScheduleId and takes that schedule's PlaylistId.
            var playerPlaylistIds = await _context.reels.Where(r => r.PlayerID == playerId).Select(r => r.BundleID)
                .Concat(_context.AdvertEventPlayerMaps.Join(_context.AdvertEventSchedules, epm => epm.ScheduleId, es => es.Id,
                    (epm, es) => new {epm, es}).Where(x => x.epm.PlayerId == playerId).Select(x => x.es.PlaylistId))
                .Concat(_context.AdvertIntervalTracksSchedulePlayerMaps
                    .Join(_context.AdvertIntervalTracksSchedules, itpm => itpm.ScheduleId, its => its.Id,
                        (itpm, its) => new {itpm, its}).Where(x => x.itpm.PlayerId == playerId)
                    .Select(x => x.its.PlaylistId))
                .Concat(_context.AdvertIntervalMinutesPlayerMaps
                    .Join(_context.AdvertIntervalMinutesSchedules, impm => impm.ScheduleId, ims => ims.Id,
                        (impm, ims) => new {impm, ims}).Where(x => x.impm.PlayerId == playerId).Select(x => x.ims.PlaylistId))
                .Concat(_context.AdvertExactTimeSchedulePlayerMaps
                    .Join(_context.AdvertExactTimeSchedules, iexpm => iexpm.ScheduleId, iexs => iexs.Id,
                        (iexpm, iexs) => new {iexpm, iexs}).Where(x => x.iexpm.PlayerId == playerId)
                    .Select(x => x.iexs.PlaylistId))
                .Distinct().ToArrayAsync();

            // Only bundles flagged IsReel can be returned, whatever the list option.
            var advertsQry = _context.bundles.Where(x => x.IsReel);

            switch (listOptions)
            {
                case BundleListOptions.Archived:
                    advertsQry = advertsQry.Where(x => x.Archived);
                    break;
                case BundleListOptions.Active:
                    advertsQry = advertsQry.Where(x => !x.Archived);
                    break;
                case BundleListOptions.ArchivedAndActive:
                // ArchivedAndActive, and any option not listed above, applies no archive filter.
                default:
                    break;
            }

            // This is an inner join, so a bundle with no coredesigns row is dropped, and a bundle
            // with several rows yields several adverts. If the id array is empty, Contains matches
            // nothing and the result is empty.
            var response = await advertsQry
                .Join(_context.coredesigns, p => p.BundleID, t => t.BundleID, (p, t) => new { p, t })
                .Where(x => playerPlaylistIds.Contains(x.p.BundleID))
                .Select(x => new
                {
                    x.p.Added,
                    x.t.Checksum,
                    x.p.Updated,
                    DurationMs = x.t.DurationMs ?? 0,
                    x.p.BundleID,
                    x.p.Archived,
                    x.p.Name,
                    x.t.TrackName,
                    x.t.URN,
                    x.p.Video
                }).ToArrayAsync();

            // A null duration was turned into 0 ms, which gives TimeSpan.Zero; for example, 1500
            // gives 1.5 seconds.
            return response.Select(x => new DbAdvert
            {
                Added = x.Added,
                Checksum = x.Checksum,
                Updated = x.Updated,
                Duration = TimeSpan.FromMilliseconds(x.DurationMs),
                Id = x.BundleID,
                IsArchived = x.Archived,
                    Name = x.Name,
                    Schedules = new DbMixedAdvertSchedule[0],
                    Tags = new Cms.Dto.Dal.Tags.DbTag[0],
                    TrackName = x.TrackName,
                    Urn = x.URN,
                    Video = x.Video
                }).ToArray();
        }
    }
}
