/*
 * Tracks, per player, the last UTC time each kind of player data changed: PC settings, UI
 * template, player settings, playlists, reel playlists, special playlists and surveys. Each kind
 * has its own table, and the code expects at most one row per player in each. Each Update method
 * upserts the player's row in one table and stamps it with the current UTC time.
 * GetPlayerUpdatesAsync reads all seven stamps back into one DTO. Every write commits through the
 * context shared as the unit of work, so a call also saves any other changes pending in that
 * context.
 */
using System;
using System.Threading.Tasks;
using System.Data.Entity;
using System.Linq;
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.EF.Entities.DataUpdates;
using TelleRo.Cms.Dto.Dal;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class UpdatesRepository : IUpdatesRepository
    {
		/// <summary>
		/// The EF context behind the unit of work; every read and save in this class goes through
		/// it, so changes made elsewhere on the same context are committed together with these.
		/// </summary>
		private readonly AppContext _context;

        public UpdatesRepository(IUnitOfWork uow)
        {
            // The as-cast yields null for a unit of work that is not an AppContext, so both that
            // case and a null argument end in ArgumentNullException.
            _context = uow as AppContext ?? throw new ArgumentNullException(nameof(uow));
        }

        public async Task<DbPlayerDataUpdates> GetPlayerUpdatesAsync(Guid playerId)
        {
            // The seven queries run one after another because each await completes before the next
            // starts, which a single EF context requires since it cannot run two async operations
            // at once. A missing row leaves that stamp null, and more than one row for the player
            // makes SingleOrDefaultAsync throw.
            return new DbPlayerDataUpdates
            {
                PcSettingsUpdatedUtc = (await _context.UpdatesPcSettings.SingleOrDefaultAsync(x => x.PlayerId == playerId))?.UpdatedUTC,
                PcUiTemplateUpdatedUtc = (await _context.UpdatesPcTemplates.SingleOrDefaultAsync(x => x.PlayerId == playerId))?.UpdatedUTC,
                PlayerSettingsUpdatedUtc = (await _context.UpdatesPlayerSettings.SingleOrDefaultAsync(x => x.PlayerId == playerId))?.UpdatedUTC,
                PlaylistsUpdatedUtc = (await _context.UpdatesPlaylists.SingleOrDefaultAsync(x => x.PlayerId == playerId))?.UpdatedUTC,
                ReelPlaylistsUpdatedUtc = (await _context.UpdatesReelPlaylists.SingleOrDefaultAsync(x => x.PlayerId == playerId))?.UpdatedUTC,
                SpecialPlaylistsUpdatedUtc = (await _context.UpdatesSpecialPlaylists.SingleOrDefaultAsync(x => x.PlayerId == playerId))?.UpdatedUTC,
                SurveyUpdatedUtc = (await _context.UpdatesSurveys.SingleOrDefaultAsync(x => x.PlayerId == playerId))?.UpdatedUTC
            };
        }

        /// <summary>
        /// Update the updateTimestamp for the specific GroupSettings for the player, if the related settings change
        /// </summary>
        public Task UpdatePcSettingsUpdatedAsync(Guid playerId)
        {
            // The lookup runs synchronously before any task is returned, so a query failure, such
            // as two rows for one player, throws straight to the caller rather than through the
            // task.
            var playerUpdateDates = _context.UpdatesPcSettings.SingleOrDefault(x => x.PlayerId == playerId);
            // No row yet for this player: a new one is added and inserted on save.
            if (playerUpdateDates == null)
            {
                playerUpdateDates = new UpdatesPcSettings
                {
                    PlayerId = playerId,
                    UpdatedUTC = DateTime.UtcNow
                };
                _context.UpdatesPcSettings.Add(playerUpdateDates);
            }
            // Covers the existing-row case as well; change tracking turns the new value into an
            // UPDATE when the context is saved.
            playerUpdateDates.UpdatedUTC = DateTime.UtcNow;
            // Commits every pending change in the shared context, not only this row, and hands
            // back the save task without awaiting it.
            return _context.SaveChangesAsync();
        }
        
        /// <summary>
        /// Update the updateTimestamp for the UI template of the player, if the related template changes
        /// </summary>
        public Task UpdatePcUiTeplateUpdatedAsync(Guid playerId)
        {
            // Same upsert as UpdatePcSettingsUpdatedAsync, applied to the UI template table.
            var playerUpdateDates = _context.UpdatesPcTemplates.SingleOrDefault(x => x.PlayerId == playerId);

            if (playerUpdateDates == null)
            {
                playerUpdateDates = new UpdatesPcTemplates
                {
                    PlayerId = playerId,
                    UpdatedUTC = DateTime.UtcNow
                };
                _context.UpdatesPcTemplates.Add(playerUpdateDates);
            }
            playerUpdateDates.UpdatedUTC = DateTime.UtcNow;
            return _context.SaveChangesAsync();
        }
        
        /// <summary>
        /// Update the updateTimestamp for the specific GroupSettings for the player, if the related settings change
        /// </summary>
        public Task UpdatePlayerSettingsUpdatedAsync(Guid playerId)
        {
            // Same upsert, applied to the player settings table.
            var playerUpdateDates = _context.UpdatesPlayerSettings.SingleOrDefault(x => x.PlayerId == playerId);
            if (playerUpdateDates == null)
            {
                playerUpdateDates = new UpdatesPlayerSettings
                {
                    PlayerId = playerId,
                    UpdatedUTC = DateTime.UtcNow
                };
                _context.UpdatesPlayerSettings.Add(playerUpdateDates);
            }
            playerUpdateDates.UpdatedUTC = DateTime.UtcNow;
            return _context.SaveChangesAsync();
        }

        /// <summary>
        /// Update the updateTimestamp for the specific GroupSettings for the player, if the Playlists related to the player are changed or removed
        /// </summary>
        public Task UpdatePlaylistsUpdatedAsync(Guid playerId)
        {
            // Same upsert, applied to the playlists table.
            var playerUpdateDates = _context.UpdatesPlaylists.SingleOrDefault(x => x.PlayerId == playerId);
            if (playerUpdateDates == null)
            {
                playerUpdateDates = new UpdatesPlaylists
                {
                    PlayerId = playerId, 
                    UpdatedUTC = DateTime.UtcNow
                };
                _context.UpdatesPlaylists.Add(playerUpdateDates);
            }
            playerUpdateDates.UpdatedUTC = DateTime.UtcNow;
            return _context.SaveChangesAsync();
        }
        
        /// <summary>
        /// Update the updateTimestamp for the specific Reel for the player, if the reelPlayllist(s) are changed or removed
        /// </summary>
        public Task UpdateReelPlaylistsUpdatedAsync(Guid playerId)
        {
            // Same upsert, applied to the reel playlists table.
            var playerUpdateDates = _context.UpdatesReelPlaylists.SingleOrDefault(x => x.PlayerId == playerId);
            if (playerUpdateDates == null)
            {
                playerUpdateDates = new UpdatesReelPlaylists
                {
                    PlayerId = playerId, 
                    UpdatedUTC = DateTime.UtcNow
                };
                _context.UpdatesReelPlaylists.Add(playerUpdateDates);
            }
            playerUpdateDates.UpdatedUTC = DateTime.UtcNow;
            return _context.SaveChangesAsync();
        }
        
        public async Task UpdateSpecialPlaylistsUpdatedAsync(Guid playerId)
        {
            // Here the lookup is awaited asynchronously and the save is awaited inside the method,
            // so failures from either step surface through the returned task instead of being
            // thrown at call time.
            var playerUpdateDates = await _context.UpdatesSpecialPlaylists.SingleOrDefaultAsync(x => x.PlayerId == playerId).ConfigureAwait(false);
            if (playerUpdateDates == null)
            {
                playerUpdateDates = new UpdatesSpecialPlaylists
                {
                    PlayerId = playerId, 
                    UpdatedUTC = DateTime.UtcNow
                };
                _context.UpdatesSpecialPlaylists.Add(playerUpdateDates);
            }
            playerUpdateDates.UpdatedUTC = DateTime.UtcNow;
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Update the updateTimestamp for the specific Survey for the player, if the survey related to the player is changed or removed
        /// </summary>
        public Task UpdateSurveyUpdatedAsync(Guid playerId)
        {
            // Same upsert, applied to the surveys table.
            var playerUpdateDates = _context.UpdatesSurveys.SingleOrDefault(x => x.PlayerId == playerId);
            
            if (playerUpdateDates == null)
            {
                playerUpdateDates = new UpdatesSurveys
                {
                    PlayerId = playerId,
                    UpdatedUTC = DateTime.UtcNow
                };
                _context.UpdatesSurveys.Add(playerUpdateDates);
            }
            playerUpdateDates.UpdatedUTC = DateTime.UtcNow;
            return _context.SaveChangesAsync();
        }
    }
}
