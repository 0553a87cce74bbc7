/*
 * Player persistence on an Entity Framework context: reading a player's playlists together with
 * their bundles, recording devices, licences, limits and visitor statistics, removing players, and
 * updating settings, download status and player data. The methods named ...Add and
 * RemovePlayer/RemovePlayerList only stage changes on the shared _context, and the caller must
 * save them. The other write methods save before they return, through either _context or
 * UnitOfWork. Most updates follow one pattern: load the player's single row, add a new one if none
 * exists, overwrite its fields, then save. Settings changes are followed by calls into
 * _updatesRepository that mark the affected players as updated.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.Dto.Dal;
using TelleRo.Cms.Dto.Dal.Music.Playlists;
using TelleRo.Cms.Dto.Dal.Players.PlayerSettings;
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.EF.Entities.PlayerMultiscreen;
using TelleRo.WebApi.Data.Models.Players;
using TelleRo.WebApi.Data.Players.Models;
using PlayerSettings = TelleRo.WebApi.Data.Models.Players.PlayerSettings;
using TelleRo.Cms.Core.Extensions;
using System.Transactions;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
	public partial class PlayersRepository : BaseRepository<player>, IPlayersRepository
	{
		#region Playlist

		public IEnumerable<PlaylistData> GetPlaylists(Guid playerId)
		{
			// The join and filter run in the database. ToList then loads the rows, so the
			// projection, including Convert.ToByte and TimeSpan.FromMilliseconds, runs in memory
			// over the loaded list.
			return _context.playlistexts.Join(_context.bundles, playlist => playlist.BundleID, bundle => bundle.BundleID,
				(playlist, bundle) => new { playlist, bundle })
				.Where(h => h.playlist.PlayerID == playerId).ToList().Select(x => new PlaylistData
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
				});
		}

		public async Task<IEnumerable<PlaylistData>> GetPlaylistsAsync(Guid playerId)
		{
			// This is the async version of GetPlaylists, with the same join, filter and in-memory
			// projection.
			var result = await _context.playlistexts.Join(_context.bundles,
					playlist => playlist.BundleID, bundle => bundle.BundleID,
					(playlist, bundle) => new {playlist, bundle})
				.Where(h => h.playlist.PlayerID == playerId).ToListAsync();

			return result.Select(x => new PlaylistData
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
			});
		}

		public async Task<IEnumerable<DbSpecialEventPlaylist>> GetSpecialPlayListsByPlayerIdAsync(Guid playerId)
		{
			// Include loads each link's special event playlist in the same query, so
			// x.specialeventplaylist is filled in when the projection below reads it.
			var result = await _context.playerspecialeventplaylists
				.Include(x => x.specialeventplaylist)
				.Where(x => x.PlayerId == playerId).ToListAsync();

			// Every item gets string.Empty as its second constructor argument.
			return result
				.Select(x =>
					new DbSpecialEventPlaylist(x.specialeventplaylist.SpecialeventplaylistId,
						string.Empty,
						x.specialeventplaylist.Name,
						x.specialeventplaylist.TypeId,
						x.specialeventplaylist.Version));
		}

		public Task RemovePlaylistsAsync(Guid playerId)
		{
			// Deletes every playlist row of the player and saves. A player with no playlists
			// simply saves nothing.
			UnitOfWork.RemoveRange<playlistext>(p => p.PlayerID == playerId);
			return UnitOfWork.SaveChangesAsync();
		}

		#endregion

		#region DeviceAddress

		/// <summary>
		/// Staged only; it is written on the next save of the context.
		/// </summary>
		public void PlayerAddressAdd(playeraddress playeraddress)
		{
			_context.playeraddresses.Add(playeraddress);
		}

		public async Task PlayerAddressUpdateAsync(Guid playerId, string address)
		{
			// Only an existing address row is changed. If the player has none, nothing is created
			// and nothing is saved.
			var playerDeviceAddress = await _context.playeraddresses.FirstOrDefaultAsync(n => n.PlayerID == playerId);
			if (playerDeviceAddress != null)
			{
				playerDeviceAddress.Address = address;
				await _context.SaveChangesAsync();
			}
		}

		#endregion

		#region PlayerData

		public void PlayerDataAdd(PlayerData playerdata)
		{
			_context.playerdatas.Add(playerdata);
		}

		#endregion

		#region PlayerLicense

		public void PlayerLicenseAdd(playerlicense playerlicense)
		{
			_context.playerlicenses.Add(playerlicense);
		}

		#endregion

		#region PlayerLimits

		public void PlayerLimitsAdd(playerlimit playerlimits)
		{
			_context.playerlimits.Add(playerlimits);
		}

		#endregion

		/// <summary>
		/// RemovePlayer and RemovePlayerList only stage the removal. The async removers below
		/// delete by predicate and save at once.
		/// </summary>
		public void RemovePlayer(player player)
		{
			_context.players.Remove(player);
		}

		public Task RemovePlayerAsync(Guid playerId)
		{
			UnitOfWork.RemoveRange<player>(p => p.PlayerID == playerId);
			return UnitOfWork.SaveChangesAsync();
		}

		public void RemovePlayerList(IEnumerable<player> players)
		{
			_context.players.RemoveRange(players);
		}

		/// <summary>
		/// Removes every player whose PointsTreeID equals parentId.
		/// </summary>
		public Task RemovePlayerListByPointTreeIdAsync(Guid parentId)
		{
			UnitOfWork.RemoveRange<player>(p => p.PointsTreeID == parentId);
			return UnitOfWork.SaveChangesAsync();
		}

		public async Task SetPlayerPcSettingsAsync(IUser user, Guid playerId, PcBackofficeSettings model)
		{
			// Async flow lets the ambient transaction follow the awaits. If Complete is not
			// reached, disposing the scope rolls back every save inside it, including the insert
			// of new settings.
			using (var transaction = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled))
			{
				PcBackofficeSettings existingSettings;
				// An Id of 0 means new settings. The row is saved straight away so that
				// existingSettings.Id holds the generated key before the map refers to it.
				if (model.Id == 0L)
				{
					existingSettings = new PcBackofficeSettings
					{
						Login = model.Login,
						Password = model.Password,
						Url = model.Url,
						ClientId = user.ClientId
					};

					_context.PcBackofficeSettings.Add(existingSettings);
					await _context.SaveChangesAsync();
				}
				else
				{
					// The lookup is limited to the caller's ClientId. An Id belonging to another
					// client throws, just like a missing one.
					existingSettings =
						_context.PcBackofficeSettings.SingleOrDefault(x => x.Id == model.Id && x.ClientId == user.ClientId);
					if (existingSettings == null)
					{
						throw new KeyNotFoundException();
					}
				}

				// For a new row these repeat the initializer values; for an existing row they
				// overwrite the stored ones.
				existingSettings.Login = model.Login;
				existingSettings.Password = model.Password;
				existingSettings.Url = model.Url;

				var map =
					await _context.PcBackofficeSettingsPlayersMap.FirstOrDefaultAsync(
						x => x.PlayerId == playerId);
				// Only a player with no map gets a new one. An existing map is pointed at these
				// settings on the next line.
				if (map == null)
				{
					map = new PcBackofficeSettingsPlayersMap
					{
						PcSettingsId = existingSettings.Id,
						PlayerId = playerId
					};
					_context.PcBackofficeSettingsPlayersMap.Add(map);
				}
				map.PcSettingsId = existingSettings.Id;
				await _context.SaveChangesAsync();

				// This runs after the map is saved, so the database already holds this player's
				// link. Every player sharing the settings is marked as updated, not only playerId.
				var playerIdsForUpdate =
					await GetPlayersUsingPcSettingsBySettingsIdAsync(existingSettings.Id);
				foreach (var pid in playerIdsForUpdate)
					await _updatesRepository.UpdatePcSettingsUpdatedAsync(pid);
				await _context.SaveChangesAsync();

				transaction.Complete();
			}
		}

		public async Task SetPlayerSettingsAsync(Guid clientId, Guid playerId, DbPlayerSettings settings)
		{
			// The settings are saved before the update marker is written.
			await SavePlayerSettings(playerId, settings);
			await _updatesRepository.UpdatePlayerSettingsUpdatedAsync(playerId);
		}

		public async Task SetPlayerSettingsExtAsync(IUser user, Guid playerId, DbPlayerSettingsExt settings)
		{
			// The base settings go through SetPlayerSettingsAsync first. The extended fields below
			// are saved by the single save at the end.
			await SetPlayerSettingsAsync(user.ClientId, playerId, settings);

			var playerData = await _context.playerdatas
				.SingleOrDefaultAsync(p => p.PlayerID == playerId);
			if (playerData == null)
			{
				// Defaults for a player that has no data row yet.
				playerData = new PlayerData
				{
					PlayerID = playerId,
					StoreNumber = 0,
					UtcOffsetMinutes = 0,
					LocalDateTime = DateTime.UtcNow,
					RemoteScheduleControlAllowed = false
				};

				_context.playerdatas.Add(playerData);
			}

			playerData.IsPlayerOffline = settings.Offline.Enabled;
			// When NotNotify is set, the stored report email and offline timeout are left
			// unchanged. A null email stays null; any other email is trimmed.
			if (!settings.NotNotify)
			{
				playerData.ReportEmail = settings.ReportSettings.ReportEmail?.Trim();
				playerData.ReportPlayerOfflineTimeoutMinutes = settings.ReportSettings
					.ReportPlayerOfflineTimeoutMinutes;
			}

			// The screen row is only created or changed when the orientation is non-zero or the
			// disable flag is set. For example, orientation 0 with the flag false leaves an
			// existing row as it is and does not reset it.
			if (settings.Video.ScreenOrientation != 0L ||
			    settings.Video.DisableScreenOnEmptyPlaylist)
			{
				var playerScreenSettings = await _context.PlayerScreenSettings
					.SingleOrDefaultAsync(x => x.PlayerId == playerId);
				if (playerScreenSettings == null)
				{
					playerScreenSettings = new PlayerScreenSettings
					{
						PlayerId = playerId,
						DisableScreenOnEmptyPlaylist =
							settings.Video.DisableScreenOnEmptyPlaylist,
						ScreenOrientationId = settings.Video.ScreenOrientation
					};
					_context.PlayerScreenSettings.Add(playerScreenSettings);
				}
				else
				{
					playerScreenSettings.ScreenOrientationId =
						settings.Video.ScreenOrientation;
					playerScreenSettings.DisableScreenOnEmptyPlaylist =
						settings.Video.DisableScreenOnEmptyPlaylist;
				}
			}

			playerData.RemoteScheduleControlAllowed = settings.RemoteScheduleControlAllowed;

			// Commits the player data and screen settings changes together.
			await UnitOfWork.SaveChangesAsync();
		}

		public async Task<int> SetPlayerVisitorStatisticsAsync(DbVisitorStatistics model)
		{
			_context.VisitorStatistics.Add(model);
			await _context.SaveChangesAsync();
			// The key is read after the save, when it has been filled in, and is cast to int.
			return (int)model.Id;
		}

		public async Task<int> SetPlayerVisitorStatisticsAsync(DbVisitorStatistics[] model)
		{
			_context.VisitorStatistics.AddRange(model);
			await _context.SaveChangesAsync();

			// Returns the length of the input array rather than a count reported by the database.
			return model.Length;
		}

		public async Task UnbindHardwareIdAsync(IUser user, Guid playerId)
		{
			// The lookup is scoped by user, so a player the user cannot get through GetPlayerAsync
			// throws KeyNotFoundException.
			var player = await GetPlayerAsync(user, playerId);
			if (player == null)
			{
				throw new KeyNotFoundException();
			}

			player.HardwareID = string.Empty;
			await _context.SaveChangesAsync();
		}

		public async Task UpdateDownloadStateAsync(Guid playerId, PlayerDownloadingState playerDownloadingState)
		{
			var playerStatus = await _context.playerstatus
				.FirstOrDefaultAsync(x => x.PlayerID == playerId);

			if (playerStatus == null)
			{
				// A status row is created on first report; the fields are overwritten below in any
				// case.
				playerStatus = new playerstatus
				{
					PlayerID = playerId,
					DownloadStatus = 0,
					DownloadProcessed = 0,
					DownloadTotal = 0,
					ErrorCount = 0
				};
				_context.playerstatus.Add(playerStatus);
			}

			// Processing is stored as 1 and idle as 0.
			playerStatus.DownloadStatus = playerDownloadingState.Processing ? 1 : 0;
			playerStatus.DownloadProcessed = playerDownloadingState.Downloaded;
			playerStatus.DownloadTotal = playerDownloadingState.Total;
			playerStatus.ErrorCount = playerDownloadingState.ErrorCount;

			await _context.SaveChangesAsync();
		}

		public Task UpdatePlayerAsync(player player)
		{
			// Saves every change tracked on the context, so the caller must have changed a tracked
			// player first.
			return _context.SaveChangesAsync();
		}

		public async Task UpdatePlayerDataAsync(Guid playerId, string newName, int? storeNumber, string subdivisionCode)
		{
			// Include loads the player's data row in the same query. An unknown playerId does
			// nothing.
			var player = await _context.players
				.Include(p =>p.playerdata)
				.FirstOrDefaultAsync(n => n.PlayerID == playerId);

			if (player != null)
			{
				player.Name = newName;

				PlayerData playerData;
				if (player.playerdata != null)
				{
					playerData = player.playerdata;
				}
				else
				{
					playerData = new PlayerData {PlayerID = playerId};
					_context.playerdatas.Add(playerData);
				}

				// Only a positive store number is written. Null, 0 or -5 all keep the stored
				// value.
				if (storeNumber.HasValue && storeNumber.Value > 0)
				{
					playerData.StoreNumber = storeNumber.Value;
				}

				// A null or empty code keeps the stored value. A whitespace-only code is trimmed
				// and stored as empty.
				if (!string.IsNullOrEmpty(subdivisionCode))
				{
					playerData.SubdivisionCode = subdivisionCode.Trim();
				}

				await _context.SaveChangesAsync();
			}
		}

		public async Task UpdatePlaylistAsync(Guid playerId, DbRmpPlaylistWithSchedule playlist)
		{
			// An incompatible bundle is ignored without an error.
			if (CheckPlayerCompatibleWithPlaylistByCopyrightType(playerId, playlist.BundleId))
			{
				// Grouping by BundleID yields the distinct bundles already scheduled on the
				// player.
				var playerBundleIds = await _context.playlistexts
					.Where(pex => pex.PlayerID == playerId)
					.GroupBy(pex => pex.BundleID)
					.AsNoTracking()
					.Select(x => x.Key)
					.ToListAsync()
					.ConfigureAwait(false);

				// A bundle the player already has may always be added as another schedule entry. A
				// new bundle is only added while the player has fewer than
				// MAXIMUM_DIFFERENT_PLAYLISTS_FOR_PLAYER distinct bundles; otherwise it is
				// silently dropped.
				if (playerBundleIds.Contains(playlist.BundleId) || playerBundleIds.Count < MAXIMUM_DIFFERENT_PLAYLISTS_FOR_PLAYER)
				{
					// Every call inserts a new row rather than changing an existing one. Times of
					// day are cut to whole seconds, so 08:30 is stored as 30600.
					UnitOfWork.Add(new playlistext
					{
						PlaylistID = Guid.NewGuid(),
						PlayerID = playerId,
						BundleID = playlist.BundleId,
						Start = playlist.Start.ToTimeT(),
						End = playlist.End.ToTimeT(),
						StartTimeS = (int) playlist.StartTime.TotalSeconds,
						EndTimeS = (int) playlist.EndTime.TotalSeconds,
						Shuffle = playlist.Shuffle,
						WeekDays = playlist.DayOfWeeks.ToDaysOfWeekMask(),
						Percent = playlist.Priority
					});

					await UnitOfWork.SaveChangesAsync().ConfigureAwait(false);
				}
			}
		}

		public async Task UpdateProgramUpdatedAsync(Guid playerId)
		{
			var programUpd = await _context.programupdateds
				.SingleOrDefaultAsync(pu => pu.PlayerID == playerId);
			if (programUpd == null)
			{
				programUpd = new programupdated() {PlayerID = playerId};
				_context.programupdateds.Add(programUpd);
			}

			// Local time from DateTime.Now, unlike the DateTime.UtcNow used for new player data.
			programUpd.Time = DateTime.Now;

			await _context.SaveChangesAsync();
		}

		public ICollection<DbPlayerScreenOrientation> GetAvailablePlayerScreenOrientations()
		{
			// Lists every orientation in the table as id and name pairs.
			return _context.PlayerScreenOrientations
				.Select(o => new DbPlayerScreenOrientation {Id = o.Id, Name = o.Name}).ToArray();
		}

		public async Task<IReadOnlyCollection<string>> GetMultiscreenModesAsync()
		{
			// Returns only the mode ids, as a read-only list.
			return (await _context.PlayerMultiscreenModes.Select(x => x.Id).ToListAsync())
				.AsReadOnly();
		}
	}
}
