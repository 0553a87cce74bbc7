/*
 * Read-only player lookups on the shared EF context. It returns a player's scheduled playlists
 * with their schedule data, and the player itself, limited to the caller's client unless the
 * caller is a super user. It also returns player data and the license, the player ids that use a
 * playlist, reel playlist or track, launcher info by license key, and zone layouts. Most lookups
 * return tasks or IQueryable, but the playlist-with-schedule lookup runs its query synchronously
 * and sorts in memory.
 */
using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.Core.Extensions;
using TelleRo.Cms.Dto.Dal.Music.Playlists;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.Players;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    /// <inheritdoc cref="IPlayersRepository" />
    public partial class PlayersRepository : BaseRepository<player>, IPlayersRepository
    {
        /// <inheritdoc />
        public IEnumerable<DbRmpPlaylistWithSchedule> GetRmpPlaylistsWithSchedulesByPlayerId(Guid playerId)
        {
            // An unknown player id returns an empty sequence before any schedule query runs.
            if (_context.players.FirstOrDefault(p => p.PlayerID == playerId) == null)
            {
                return Enumerable.Empty<DbRmpPlaylistWithSchedule>();
            }

            // Local time captured once per call. Only its date is used, as a midnight base for
            // turning second offsets into times of day.
            var now = DateTime.Now;
            var playlists = _context.playlistexts
                .Join(_context.bundles, playlistSchedule => playlistSchedule.BundleID, playlist => playlist.BundleID, (playlistSchedule, playlist) => new {playlistSchedule, playlist})
                .Where(h => h.playlistSchedule.PlayerID == playerId);

            // ToList runs the database query when the method is called. The mapping below and the
            // sort by Start, End, StartTime and EndTime are deferred until the caller enumerates.
            return playlists
                .Select(x => new
                {
                    PlaylistName = x.playlist.Name,
                    PlaylistId = x.playlist.BundleID,
                    PlaylistTrackDuration = x.playlist.DurationMs,
                    PlaylistUpdated = x.playlist.Updated,
                    PlaylistStartTimeS = x.playlistSchedule.StartTimeS,
                    PlaylistEndTimeS = x.playlistSchedule.EndTimeS,
                    PlaylistStart = x.playlistSchedule.Start,
                    PlaylistWeekDays = x.playlistSchedule.WeekDays,
                    PlaylistEnd = x.playlistSchedule.End,
                    PlaylistPercent = x.playlistSchedule.Percent,
                    PlaylistShuffle = x.playlistSchedule.Shuffle
                }).ToList()
                .Select(x => {
                    var playlist = new DbRmpPlaylistWithSchedule();
                    var start = now.Date;
                    // Adding the seconds to midnight and taking TimeOfDay turns 3600 into
                    // 01:00:00. A value of 86400 rolls into the next day and becomes 00:00:00.
                    playlist.StartTime = start.AddSeconds(x.PlaylistStartTimeS).TimeOfDay;
                    var end = now.Date;
                    playlist.EndTime = end.AddSeconds(x.PlaylistEndTimeS).TimeOfDay;
                    // Hours come from integer division, so durations over 24 hours keep counting,
                    // and the TimeSpan supplies only minutes and seconds. For example, 5,430,000
                    // ms gives 1 hour and 30:30, producing 01:30:30.
                    playlist.TotalHours = $@"{x.PlaylistTrackDuration / 3600000:00}:{TimeSpan.FromMilliseconds(x.PlaylistTrackDuration):mm\:ss}";
                    playlist.Name = x.PlaylistName;
                    // A null stored date falls back to DateTime.MinValue through
                    // GetValueOrDefault, so such schedules sort first.
                    var startDate = x.PlaylistStart.ToDateTime().GetValueOrDefault();
                    playlist.Start = startDate.Date;
                    var endDate = x.PlaylistEnd.ToDateTime().GetValueOrDefault();
                    playlist.End = endDate.Date;
                    playlist.DayOfWeeks = x.PlaylistWeekDays.ToDayOfWeeks();
                    playlist.BundleId = x.PlaylistId;
                    // Priority is taken from the schedule's Percent column.
                    playlist.Priority = x.PlaylistPercent;
                    playlist.Shuffle = x.PlaylistShuffle;
                    playlist.Updated = x.PlaylistUpdated;
                    return playlist;
                }).OrderBy(x => x.Start).ThenBy(x => x.End).ThenBy(x => x.StartTime).ThenBy(x => x.EndTime);
        }

        /// <inheritdoc />
        public Task<player> GetPlayerAsync(IUser user, Guid playerId)
        {
            // Super users may read any player. Other users get null for a player of another
            // client, the same result as for a missing id.
            return user.IsInRole(UserRoleConstants.SuperUser)
                ? _context.players.FirstOrDefaultAsync(p => p.PlayerID == playerId)
                : _context.players.FirstOrDefaultAsync(p => p.ClientID == user.ClientId && p.PlayerID == playerId);
        }

        /// <inheritdoc />
        public Task<PlayerData> GetPlayerDataAsync(Guid playerId)
        {
            return _context.playerdatas.FirstOrDefaultAsync(pd => pd.PlayerID == playerId);
        }

        /// <inheritdoc />
        public Task<Guid[]> GetPlayerIdsUsingPlaylistByPlaylistIdAsync(Guid playlistId)
        {
            // Distinct collapses repeated player ids when several schedule rows of one player
            // reference the playlist.
            IQueryable<Guid> query = _context.playlistexts.Where(pex => pex.BundleID == playlistId).Select(pex => pex.PlayerID);

            return query == null ? Task.FromResult(Enumerable.Empty<Guid>().ToArray()) : query.Distinct().ToArrayAsync();
        }

        /// <inheritdoc />
        public Task<Guid[]> GetPlayerIdsUsingReelPlaylistByPlaylistIdAsync(Guid reelPlaylistId)
        {
            // Same pattern over reels rows, so each player id appears only once.
            IQueryable<Guid> query = _context.reels.Where(r => r.BundleID == reelPlaylistId).Select(r => r.PlayerID);
            return query == null ? Task.FromResult(Enumerable.Empty<Guid>().ToArray()) : query.Distinct().ToArrayAsync();
        }

        /// <inheritdoc />
        public Task<Guid[]> GetPlayerIdsUsingTrackByTrackUrnAsync(Guid trackId)
        {
            // Materializes the queryable from GetPlayerIdsUsingTrackByTrackUrn asynchronously.
            return GetPlayerIdsUsingTrackByTrackUrn(trackId).ToArrayAsync();
        }

        /// <inheritdoc />
        public Task<LauncherPlayerInfo> GetPlayerInfoByLicenseKeyAsync(Guid licenseKey)
        {
            // SingleOrDefaultAsync yields null when no license matches, and throws if the key
            // joins to more than one player.
            return _context.players
                .Join(_context.playerlicenses, player => player.PlayerID, pl => pl.PlayerID, (player, pl) => new { player, pl })
                .Where(h => h.pl.LicenseKey == licenseKey)
                .Select(h => new LauncherPlayerInfo
                {
                    HardwareId = h.player.HardwareID,
                    Name = h.player.Name,
                    Id = h.player.PlayerID
                })
                .SingleOrDefaultAsync();
        }

        /// <inheritdoc />
        public IQueryable<corezonelayout> GetPlayerLayouts(Guid[] playerIds)
        {
            // Contains becomes an SQL IN filter. The query is not executed here, and an empty
            // array matches no rows.
            return _context.corezonelayout.Where(l => playerIds.Contains(l.PlayerID));
        }

        /// <inheritdoc />
        public Task<playerlicense> GetPlayerLicenseAsync(Guid playerId)
        {
            // When one player has several licenses, the one returned is not fixed, because no
            // order is applied before FirstOrDefault.
            return _context.playerlicenses.FirstOrDefaultAsync(pl => pl.PlayerID == playerId);
        }
    }
}
