/*
 * Reads playlist and multiscreen settings data for one player through the shared EF context. The
 * playlist queries join playlists to bundles on BundleID. The first picks the single playlist
 * whose time window contains the current moment. The other two list every playlist of the player,
 * newest start first. Multiscreen settings are resolved in three steps: the settings row by player
 * and client, then its map row for the player id, then the latest layout id by raw SQL.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Dto.Dal.Music.Playlists;
using TelleRo.Cms.Dto.Dal.Players;
using TelleRo.Cms.Dto.Dal.Tags;
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.EF.Entities.PlayerMultiscreen;
using TelleRo.WebApi.Data.Models;
using TelleRo.WebApi.Data.Models.Players;
using TelleRo.WebApi.Data.Models.Players.MultiscreenLayouts;
using TelleRo.Cms.Core.Extensions;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public partial class PlayersRepository : BaseRepository<player>, IPlayersRepository
    {
        /// <summary>
        /// Exposes the base class's _context as AppContext so the queries below can reach its sets.
        /// </summary>
        private TelleRo.Cms.EF.Entities.AppContext DataContext => _context;

        /// <summary>
        /// The body has no await, so the query runs synchronously and its result is returned as a
        /// completed task.
        /// </summary>
        async Task<PlaylistData> GetPlaylistAsync(Guid playerId, Guid? bundleId = null)
        {
            // ToTimeT turns the local clock into the same form as Start and End, because the
            // window test compares them directly.
            var now = DateTime.Now.ToTimeT();
            // A null bundleId matches any bundle. Sorting by Start descending makes FirstOrDefault
            // return the playlist that started most recently, or null if none is active. ToList
            // ends the database query, so Convert.ToByte and TimeSpan.FromMilliseconds run in
            // memory.
            return (from playlist in DataContext.playlists
                    where playlist.PlayerID == playerId && playlist.Start <= now && playlist.End >= now
                    from bundle in DataContext.Bundles
                    where playlist.BundleID == bundle.BundleID && (bundleId == null || playlist.BundleID == bundleId.Value)
                    orderby playlist.Start descending
                    select new { playlist, bundle })
                .ToList()
                    .Select(x => new PlaylistData
                    {
                        PlaylistID = x.playlist.PlaylistID,
                        PlayerID = x.playlist.PlayerID,
                        BundleID = x.playlist.BundleID,
                        Start = x.playlist.Start,
                        End = x.playlist.End,
                        StartTimeS = x.playlist.StartTimeS,
                        EndTimeS = x.playlist.EndTimeS,
                        Shuffle = x.playlist.Shuffle,
                        WeekDays = Convert.ToByte(x.playlist.WeekDays),
                        Percent = x.playlist.Percent,
                        Name = x.bundle.Name,
                        Video = x.bundle.Video,
                        Duration = TimeSpan.FromMilliseconds(x.bundle.DurationMs)
                    })
                .FirstOrDefault();
        }

        async Task<List<string>> GetPlaylistNamesAsync(Guid playerId)
        {
            // Start and End are not filtered here, so past and future playlists are included. A
            // bundle used by several playlists yields its name once per playlist.
            var bundles = await (from playlist in DataContext.playlists
                                 where playlist.PlayerID == playerId
                                 from bundle in DataContext.Bundles
                                 where playlist.BundleID == bundle.BundleID
                                 orderby playlist.Start descending
                                 select bundle)
                                .ToListAsync();
            return bundles.Select(x => x.Name).ToList();
        }

        async Task<List<DbSpecialEventPlaylist>> GetSpecialEventPlaylists(Guid playerId)
        {
            var bundles = await (from playlist in DataContext.playlists
                                 where playlist.PlayerID == playerId
                                 from bundle in DataContext.Bundles
                                 where playlist.BundleID == bundle.BundleID
                                 orderby playlist.Start descending
                                 select bundle)
                                .ToListAsync();
            // Hours come from integer division and are not capped at 24, while minutes and seconds
            // come from the TimeSpan. For example, 5,025,000 ms gives "01:23:45", and 90,000,000
            // ms gives "25:00:00".
            return bundles.Select(x => new DbSpecialEventPlaylist
            {
                Id = x.BundleID,
                Name = x.Name,
                Shuffle = x.Shuffle,
                Duration = $@"{x.DurationMs / 3600000:00}:{TimeSpan.FromMilliseconds(x.DurationMs):mm\:ss}"
            }).ToList();
        }

        public async Task<PlayerMultiscreenSettings> GetPlayerMultiscreenSettings(Guid playerId, Guid clientId)
        {
            // SingleOrDefaultAsync returns null when no row matches and throws if more than one
            // does.
            var settingsEntity = await DataContext.PlayerMultiscreenSettings.Where(t => t.SettingsUid == playerId && t.ClientUid == clientId).SingleOrDefaultAsync();
            if (settingsEntity == null)
                return null;

            // The map row supplies PlayerUid, which is used both for the layout lookup and as the
            // returned playerId.
            var settingsPlayerEntityMap = await DataContext.PlayerMultiscreenSettingsEntityPlayerEntityMaps.Where(t => t.MapUid == settingsEntity.MapUid).SingleOrDefaultAsync();

            // Takes layout_id from the newest corehistori row by changedAt for that player,
            // passing the id as a string. With no row, the int result is 0.
            var layoutId = await DataContext.Database.SqlQuery<int>("select layout_id from corehistori where player_id = @playerId order by changedAt desc limit 1",
                new MySql.Data.MySqlClient.MySqlParameter("@playerId", settingsPlayerEntityMap.PlayerUid.ToString())).SingleOrDefaultAsync();

            // Id is the settings row's Uid, not the playerId argument that matched SettingsUid.
            return new PlayerMultiscreenSettings
            {
                clientId = settingsEntity.ClientUid,
                createdBy = settingsEntity.CreatedBy,
                createdTime = settingsEntity.CreatedTime,
                data = settingsEntity.Data,
                Id = settingsEntity.Uid,
                playerId = settingsPlayerEntityMap.PlayerUid,
                status = settingsEntity.Status,
                updatedBy = settingsEntity.UpdatedBy,
                updatedTime = settingsEntity.UpdatedTime,
                xip = settingsEntity.XIP,
                LayoutID = layoutId
            };
        }
    }
}
