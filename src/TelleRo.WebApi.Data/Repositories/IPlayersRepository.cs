using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.Dto.Dal;
using TelleRo.Cms.Dto.Dal.Music.Playlists;
using TelleRo.Cms.Dto.Dal.Players;
using TelleRo.Cms.Dto.Dal.Players.PlayerSettings;
using TelleRo.Cms.EF.Entities;
using TelleRo.Dto.Dal.Players;
using TelleRo.WebApi.Data.Models.Players;
using TelleRo.WebApi.Data.Players.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides player data access.
    /// </summary>
    public interface IPlayersRepository
    {
        /// <summary>
        /// Adds the player.
        /// </summary>
        void AddPlayer(player player);

        /// <summary>
        /// Adds the player with the specified parameters asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// New player's unique identifier.
        /// </param>
        /// <param name="hardwareId">
        /// Player's hardware identifier.
        /// </param>
        /// <param name="macAddress">
        /// Player's hardware MAC address.
        /// </param>
        /// <param name="version">
        /// Version number of the direct player.
        /// </param>
        /// <remarks>
        /// The method is transactional.
        /// </remarks>
        Task<player> AddPlayerAsync(Guid playerId, string hardwareId, string macAddress, string version);

        /// <summary>
        /// Check if the player associated with the specified user.
        /// </summary>
        /// <remarks>
        /// This method returns a value indicating if the player is associated with the specified user.
        /// </remarks>
        Task<bool> CanAccessAsync(IUser user, Guid playerId);

        /// <summary>
        /// Set new parent for specified player asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        /// <param name="newParentId">
        /// New parent unique identifier.
        /// </param>
        Task ChangePlayerRootAsync(Guid playerId, Guid newParentId);

        /// <summary>
        /// Creates default multiscreen settings for the player.
        /// </summary>
        /// <param name="clientId">
        /// Target client unique identifier.
        /// </param>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        Task CreateDefaultMultiscreenSettingsForPlayerAsync(Guid clientId, Guid playerId);

        /// <summary>
        /// Finds the player asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// The player unique identifier.
        /// </param>
        Task<player> FindPlayerByIdAsync(Guid playerId);

        /// <summary>
        /// Find the player using the specified player license asynchronously.
        /// </summary>
        /// <param name="license">
        /// Player license key.
        /// </param>
        Task<player> FindPlayerByLicenseAsync(Guid? license);

        /// <summary>
        /// Find the player using the specified player license PIN asynchronously.
        /// </summary>
        /// <param name="licensePin">
        /// Player license PIN.
        /// </param>
        Task<player> FindPlayerByLicensePinAsync(int? licensePin);

        /// <summary>
        /// Generates the player playlist asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// The player's unique identifier.
        /// </param>
        Task GeneratePlaylistAsync(Guid playerId);

        /// <summary>
        /// Gets possible player screen orientations list.
        /// </summary>
        ICollection<DbPlayerScreenOrientation> GetAvailablePlayerScreenOrientations();

        /// <summary>
        /// Get the number of user's players.
        /// </summary>
        /// <param name="userId">
        /// Target user unique identifier.
        /// </param>
        /// <param name="isActive">
        /// Active players flag.
        /// If <c>true</c> then active players will be returned only,
        /// otherwise all players will be returned.
        /// </param>
        Task<int> GetClientPlayersCountAsync(Guid userId, bool isActive);

        /// <summary>
        /// Gets the first client player with points tree path.
        /// </summary>
        player GetFirstPlayerWithPointsTree(Guid userId);

        /// <summary>
        /// Gets license info for players by playerIDs.
        /// </summary>
        IQueryable<License> GetLicenses(Guid[] playerIds);

        /// <summary>
        /// Gets license info for the user's players asynchronously.
        /// </summary>
        Task<IQueryable<License>> GetLicensesAsync(IUser user);

        /// <summary>
        /// Gets multiscreen modes asynchronously.
        /// </summary>
        Task<IReadOnlyCollection<string>> GetMultiscreenModesAsync();

        /// <summary>
        /// Gets playlists with schedule for the player.
        /// </summary>
        IEnumerable<DbRmpPlaylistWithSchedule> GetRmpPlaylistsWithSchedulesByPlayerId(IUser user, Guid playerId, int count);

        /// <summary>
        /// Gets playlists with the schedule for the player.
        /// </summary>
        IEnumerable<DbRmpPlaylistWithSchedule> GetRmpPlaylistsWithSchedulesByPlayerId(Guid playerId);

        /// <summary>
        /// Gets the player the information about player by its unique identifier asynchronously.
        /// </summary>
        /// <param name="user">
        /// Target user.
        /// </param>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        Task<player> GetPlayerAsync(IUser user, Guid playerId);

        /// <summary>
        /// Gets data for the player by its unique identifier asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        Task<PlayerData> GetPlayerDataAsync(Guid playerId);

        /// <summary>
        /// Returns the player diagnostics info.
        /// </summary>
        PlayerDiagnosticsInfo GetPlayerDiagnosticsInfo(Guid playerId);

        /// <summary>
        /// Gets player ids by attributes.
        /// </summary>
        Dictionary<string, Guid[]> GetPlayerIdsByAttribute(Guid clientId, string playerAttribute, string[] playerAttributesArray);

        /// <summary>
        /// Gets player ids that are using playlist.
        /// </summary>
        Task<Guid[]> GetPlayerIdsUsingPlaylistByPlaylistIdAsync(Guid playlistId);

        /// <summary>
        /// Gets player ids that are using a playlist asynchronously.
        /// </summary>
        /// <param name="reelPlaylistId">
        /// Identifier of the playlist to get players using it.
        /// </param>
        Task<Guid[]> GetPlayerIdsUsingReelPlaylistByPlaylistIdAsync(Guid reelPlaylistId);

        /// <summary>
        /// Gets player ids that are using special playlist playlistId as schedule.
        /// </summary>
        /// <param name="playlistId">
        /// Playlist identifier.
        /// </param>
        IReadOnlyCollection<Guid> GetPlayerIdsUsingSpecialPlaylistByPlaylistId(Guid playlistId);

        /// <summary>
        /// Gets player ids that are using track asynchronously.
        /// </summary>
        /// <param name="trackId">
        /// Identifier of the track to get players using it.
        /// </param>
        Task<Guid[]> GetPlayerIdsUsingTrackByTrackUrnAsync(Guid trackId);

        /// <summary>
        /// Gets the player information by license key asynchronously.
        /// </summary>
        /// <param name="licenseKey">Player license key value.</param>
        Task<LauncherPlayerInfo> GetPlayerInfoByLicenseKeyAsync(Guid licenseKey);

        /// <summary>
        /// Gets distinct zone layouts for players.
        /// </summary>
        IQueryable<corezonelayout> GetPlayerLayouts(Guid[] playerIds);

        /// <summary>
        /// Gets the license of the player asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        /// <remarks>
        /// Since it returns a target record as is, it require privileged access.
        /// </remarks>
        Task<playerlicense> GetPlayerLicenseAsync(Guid playerId);

        /// <summary>
        /// Get license for player by license id asynchronously.
        /// </summary>
        /// <param name="licenseId">
        /// License id to find.
        /// </param>
        Task<DbLicenseSettings> GetPlayerLicenseByIdAsync(Guid licenseId);

        /// <summary>
        /// Gets the player license by the license PIN.
        /// </summary>
        /// <param name="licensePin">License PIN.</param>
        DbLicenseSettings GetPlayerLicenseByPin(int? licensePin);

        /// <summary>
        /// Get settings for specific player asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        Task<PcBackofficeSettings> GetPlayerPcSettingsAsync(Guid playerId);

        /// <summary>
        /// Get player id by license PIN asynchronously.
        /// </summary>
        /// <param name="licensePin">Player license PIN.</param>
        Task<Guid> GetPlayerPlayerIdByPinAsync(int licensePin);

        /// <summary>
        /// Gets tracking info for players by playerIDs.
        /// </summary>
        IQueryable<player> GetPlayers(Guid[] playerIds);

        /// <summary>
        /// Gets player addresses asynchronously.
        /// </summary>
        /// <param name="user">
        /// Target user.
        /// </param>
        Task<IQueryable<DbPlayerAddress>> GetPlayersAddressesAsync(IUser user);

        /// <summary>
        /// Gets the players asynchronously.
        /// </summary>
        /// <param name="user">
        /// User associated with the players to find.
        /// </param>
        /// <param name="copyrightTypeId">
        /// Copyright group identifier.
        /// </param>
        /// <param name="isActivePlayers">
        /// Whether to get active players or inactive ones.
        /// </param>
        /// <param name="playlists">
        /// Whether to include playlist information or not.
        /// </param>
        /// <param name="full">
        /// Whether to get the player addresses or not.
        /// </param>
        /// <param name="readOffline">
        /// Whether to return offline players or not.
        /// </param>
        /// <param name="tagIds">
        /// Tag identifiers.
        /// Pass <c>null</c> to include all the tags.
        /// </param>
        Task<IEnumerable<DbPlayerListInfo>> GetPlayersAsync(
            IUserInfo user,
            Guid? copyrightTypeId = null,
            bool isActivePlayers = true,
            bool playlists = false,
            bool full = false,
            bool readOffline = false,
            long[] tagIds = null);

        /// <summary>
        /// Gets the players by the specified user asynchronously.
        /// </summary>
        /// <param name="userId">
        /// Owner user unique identifier.
        /// </param>
        /// <param name="copyrightTypeId">
        /// Copyright group identifier.
        /// </param>
        /// <param name="isActivePlayers">
        /// Whether to get active players or inactive ones.
        /// </param>
        /// <param name="playlists">
        /// Whether to include playlist information or not.
        /// </param>
        /// <param name="tagIds">
        /// Tag identifiers.
        /// Pass <c>null</c> to include all the tags.
        /// </param>
        Task<IEnumerable<DbPlayerListInfo>> GetPlayersByUserIdAsync(
            Guid userId,
            Guid? copyrightTypeId = null,
            bool isActivePlayers = true,
            bool playlists = false,
            long[] tagIds = null);

        /// <summary>
        /// Gets the player settings asynchronously.
        /// </summary>
        /// <param name="clientId">
        /// Client unique identifier.
        /// </param>
        /// <param name="playerId">
        /// The player unique identifier.
        /// </param>
        Task<DbPlayerSettings> GetPlayerSettingsAsync(Guid clientId, Guid playerId);

        /// <summary>
        /// Gets the extended player settings asynchronously.
        /// </summary>
        /// <param name="clientId">
        /// The client unique identifier.
        /// </param>
        /// <param name="playerId">
        /// The player unique identifier.
        /// </param>
        Task<DbPlayerSettingsExt> GetPlayerSettingsExtAsync(Guid clientId, Guid playerId);

        /// <summary>
        /// Gets services status asynchronously.
        /// </summary>
        Task<PlayerStatusInfoModel> GetPlayersServiceStatusAsync();

        /// <summary>
        /// Gets download progress for the player.
        /// </summary>
        /// <param name="playerId">
        /// The player's unique identifier.
        /// </param>
        Task<DbPlayerDownloadStatus> GetPlayerStatusAsync(Guid playerId);

        /// <summary>
        /// Gets the player visitor statistics data.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        Task<DbVisitorStatistics[]> GetPlayerVisitorStatisticsAsync(Guid playerId);

        /// <summary>
        /// Gets playlists for the player.
        /// </summary>
        IEnumerable<PlaylistData> GetPlaylists(Guid playerId);

        /// <summary>
        /// Gets playlists for the player asynchronously.
        /// </summary>
        Task<IEnumerable<PlaylistData>> GetPlaylistsAsync(Guid playerId);

        /// <summary>
        /// Gets whether remote scheduling allowed for the player.
        /// </summary>
        bool GetRemoteSchedhuleAllowedByPlayerId(Guid playerId);

        /// <summary>
        /// Gets special event's playlists by the target player unique identifier asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        Task<IEnumerable<DbSpecialEventPlaylist>> GetSpecialPlayListsByPlayerIdAsync(Guid playerId);

        /// <summary>
        /// Adds new record for player address.
        /// </summary>
        void PlayerAddressAdd(playeraddress playeraddress);

        /// <summary>
        /// Update address for the player asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        /// <param name="address">
        /// New address to set.
        /// </param>
        Task PlayerAddressUpdateAsync(Guid playerId, string address);

        /// <summary>
        /// Adds new record for extended player data.
        /// </summary>
        void PlayerDataAdd(PlayerData playerdata);

        /// <summary>
        /// Adds new record for player license.
        /// </summary>
        void PlayerLicenseAdd(playerlicense playerlicense);

        /// <summary>
        /// Adds new record for player limit data.
        /// </summary>
        void PlayerLimitsAdd(playerlimit playerlimits);

        /// <summary>
        /// Removes the player.
        /// </summary>
        void RemovePlayer(player player);

        /// <summary>
        /// Remove the player data asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        Task RemovePlayerAsync(Guid playerId);

        /// <summary>
        /// Removes the player list.
        /// </summary>
        void RemovePlayerList(IEnumerable<player> players);

        /// <summary>
        /// Remove the list of players by their parent unique identifier asynchronously.
        /// </summary>
        /// <param name="parentId">
        /// The parent unique identifier.
        /// </param>
        Task RemovePlayerListByPointTreeIdAsync(Guid parentId);

        /// <summary>
        /// Remove playlists for the player asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        Task RemovePlaylistsAsync(Guid playerId);

        /// <summary>
        /// Removes playlists by playlist id.
        /// </summary>
        /// <param name="playerId">
        /// The player unique identifier.
        /// </param>
        /// <param name="removedSchedulesPlaylistIds">
        /// The deleted playlist collection.
        /// </param>
        void RemovePlaylistsByPlaylistId(Guid playerId, IReadOnlyCollection<Guid> removedSchedulesPlaylistIds);

        /// <summary>
        /// Set settings for specific player asynchronously.
        /// </summary>
        /// <param name="user">
        /// Target user.
        /// </param>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        /// <param name="model">
        /// PC settings to set.
        /// </param>
        /// <remarks>
        /// This method will also update the PC updates information.
        /// </remarks>
        Task SetPlayerPcSettingsAsync(IUser user, Guid playerId, PcBackofficeSettings model);

        /// <summary>
        /// Sets player settings by license id.
        /// </summary>
        /// <param name="licenseKey"> license id </param>
        /// <param name="newPin"> new PIN </param>
        void SetPlayerPinByLicenseId(Guid licenseKey, int newPin);

        /// <summary>
        /// Sets player settings.
        /// </summary>
        /// <param name="clientId">
        /// The owner client unique identifier.
        /// </param>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        /// <param name="settings">The settings.</param>
        /// <remarks>This method also initiates the marker for datasync agent about player settings change.</remarks>
        Task SetPlayerSettingsAsync(Guid clientId, Guid playerId, DbPlayerSettings settings);

        /// <summary>
        /// Sets player settings asynchronously.
        /// </summary>
        /// <param name="user">
        /// Target user.
        /// </param>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        /// <param name="settings">
        /// Player settings to set.
        /// </param>
        /// <remarks>This method also initiates the marker for datasync agent about player settings change.</remarks>
        Task SetPlayerSettingsExtAsync(IUser user, Guid playerId, DbPlayerSettingsExt settings);

        /// <summary>
        /// Sets the player visitor statistics data asynchronously.
        /// </summary>
        /// <param name="model">
        /// Data to set.
        /// </param>
        Task<int> SetPlayerVisitorStatisticsAsync(DbVisitorStatistics model);

        /// <summary>
        /// Sets the player visitor statistics data asynchronously.
        /// </summary>
        /// <param name="model">
        /// Data to set.
        /// </param>
        Task<int> SetPlayerVisitorStatisticsAsync(DbVisitorStatistics[] model);

        /// <summary>
        /// Unbind player's hardware id.
        /// </summary>
        /// <param name="playerId">
        /// The player unique identifier.
        /// </param>
        Task UnbindHardwareIdAsync(IUser user, Guid playerId);

        /// <summary>
        /// Updates the state of the download asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// The player unique identifier.
        /// </param>
        /// <param name="playerDownloadingState">
        /// The downloading state.
        /// </param>
        Task UpdateDownloadStateAsync(Guid playerId, PlayerDownloadingState playerDownloadingState);

        /// <summary>
        /// Updates the player.
        /// </summary>
        Task UpdatePlayerAsync(player player);

        /// <summary>
        /// Update player data asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player id.
        /// </param>
        /// <param name="newName">
        /// New name to set.
        /// </param>
        /// <param name="storeNumber">
        /// New store number.
        /// </param>
        /// <param name="subdivisionCode">
        /// New subdivision code.
        /// </param>
        Task UpdatePlayerDataAsync(Guid playerId, string newName, int? storeNumber, string subdivisionCode);

        /// <summary>
        /// Updates the player playlist asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// Target player unique identifier.
        /// </param>
        /// <param name="playlist">
        /// The playlist settings to be updated or created if it is new.
        /// </param>
        Task UpdatePlaylistAsync(Guid playerId, DbRmpPlaylistWithSchedule playlist);

        /// <summary>
        /// Updates the program update time asynchronously.
        /// </summary>
        /// <param name="playerId">
        /// The player unique identifier.
        /// </param>
        Task UpdateProgramUpdatedAsync(Guid playerId);
    }
}
