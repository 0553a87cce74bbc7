/*
 * Writes a player's settings DTO into several EF tables: the player's zone layout rows, the player
 * row, its limits row and its multiscreen settings. SavePlayerSettings loads the zone rows,
 * creates whichever of the four zones is missing and zeroes the fades on the background,
 * background-video and player-and-video zones. It then copies video size, volumes, fades and
 * limits from the settings onto those rows. Multiscreen settings are reached through a map table;
 * when the player has none, a settings row is saved first and its Id is read into a new map row.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Core.Extensions;
using TelleRo.Cms.Core.Models;
using TelleRo.Cms.Dto.Dal.Players.PlayerSettings;
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.EF.Entities.PlayerMultiscreen;


namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public partial class PlayersRepository : BaseRepository<player>, IPlayersRepository
    {
        

        public async Task SavePlayerSettings(Guid playerId, DbPlayerSettings settings)
        {
            // One query loads every zone row for the player, and each zone is then picked in
            // memory by its Z code; if several rows share a code, the first one is used.
            var zoneLayout = await _context.corezonelayout.Where(l => l.PlayerID == playerId).ToListAsync();
            var playerLayout = zoneLayout.FirstOrDefault(l => l.Z == (int)ZoneCode.Player);
            var bgLayout = zoneLayout.FirstOrDefault(l => l.Z == (int)ZoneCode.Background);
            var bgVideoLayout = zoneLayout.FirstOrDefault(l => l.Z == (int)ZoneCode.BackgroundVideo);
            var playerAndVideoLayout = zoneLayout.FirstOrDefault(l => l.Z == (int)ZoneCode.PlayerAndVideo);

            // Missing zones are created at origin 0,0 with a 10-second default duration; Add only
            // stages the insert until a save.
            if (playerLayout == null)
            {
                playerLayout = new corezonelayout()
                {
                    PlayerID = playerId,
                    ZoneID = Guid.NewGuid(),
                    X = 0,
                    Y = 0,
                    Z = (int)ZoneCode.Player,
                    DefaultDurationS = 10
                };
                _context.corezonelayouts.Add(playerLayout);
            }

            // Fades on this zone end up zero whether the row is new or existing; the background
            // and player-and-video zones below follow the same rule.
            if (bgVideoLayout == null)
            {
                bgVideoLayout = new corezonelayout()
                {
                    PlayerID = playerId,
                    ZoneID = Guid.NewGuid(),
                    X = 0,
                    Y = 0,
                    Z = (int)ZoneCode.BackgroundVideo,
                    BgFadeIn = 0, BgFadeOut = 0, FadeCross = 0, FadeIn = 0, FadeOut = 0,
                    DefaultDurationS = 10
                };
                _context.corezonelayouts.Add(bgVideoLayout);
            }
            else
                bgVideoLayout.BgFadeIn = 
                    bgVideoLayout.BgFadeOut = bgVideoLayout.FadeCross = bgVideoLayout.FadeIn = bgVideoLayout.FadeOut = 0;

            if (bgLayout == null)
            {
                bgLayout = new corezonelayout()
                {
                    PlayerID = playerId,
                    ZoneID = Guid.NewGuid(),
                    X = 0,
                    Y = 0,
                    Z = (int)ZoneCode.Background,
                    BgFadeIn = 0,
                    BgFadeOut = 0,
                    FadeCross = 0,
                    FadeIn = 0,
                    FadeOut = 0,
                    DefaultDurationS = 10
                };
                _context.corezonelayouts.Add(bgLayout);
            }
            else
                bgLayout.BgFadeIn = bgLayout.BgFadeOut = bgLayout.FadeCross = bgLayout.FadeIn = bgLayout.FadeOut = 0;


            if (playerAndVideoLayout == null)
            {
                playerAndVideoLayout = new corezonelayout
                {
                    PlayerID = playerId,
                    ZoneID = Guid.NewGuid(),
                    X = 0,
                    Y = 0,
                    Z = (int)ZoneCode.PlayerAndVideo,
                    DefaultDurationS = 10,
                    BgFadeIn = 0,
                    BgFadeOut = 0,
                    FadeCross = 0,
                    FadeIn = 0,
                    FadeOut = 0
                };
                _context.corezonelayouts.Add(playerAndVideoLayout);
            }
            else
                playerAndVideoLayout.BgFadeIn =
                    playerAndVideoLayout.BgFadeOut =
                        playerAndVideoLayout.FadeCross = playerAndVideoLayout.FadeIn = playerAndVideoLayout.FadeOut = 0;

            // SingleAsync throws if no player row, or more than one, matches; by then new zone
            // rows are staged but nothing has been saved.
            var player = await _context.players
                .SingleAsync(p => p.PlayerID == playerId);

            // The limits row is created on demand, so the assignments below always have a target.
            var limitSettings = await _context.playerlimits.SingleOrDefaultAsync(l => l.PlayerID == playerId);
            if (limitSettings == null)
            {
                limitSettings = new playerlimit { PlayerID = playerId };
                _context.playerlimits.Add(limitSettings);
            }

            // Only the background zone takes the video width and height.
            bgLayout.Width = settings.Video.Width;
            bgLayout.Height = settings.Video.Height;

            player.ReportDisabled = settings.NotNotify;

            // Each volume goes to a different zone: audio to the player zone, reels to
            // background-video, video to background. The player-and-video zone gets no volume
            // here.
            playerLayout.Volume = settings.Volume.AudioVolume;
            bgVideoLayout.Volume = settings.Volume.ReelsVolume;
            bgLayout.Volume = settings.Volume.VideoVolume;

            // Both background fades on the player zone take the BgFadeIn value.
            playerLayout.BgFadeIn =
                playerLayout.BgFadeOut = settings.Fading.BgFadeIn;

            // FadeIn, FadeOut and FadeCross on the player zone all take the FadeCross value.
            playerLayout.FadeOut =
                playerLayout.FadeIn = playerLayout.FadeCross = settings.Fading.FadeCross;

            // Stored as 1 or 0. When limits are disabled, the earlier day, week and month limits,
            // times and mask are left unchanged.
            limitSettings.LimitsEnabled = settings.Limits.Enabled ? 1 : 0;
            if (settings.Limits.Enabled)
            {
                limitSettings.DayLimit = settings.Limits.DayLimit;
                limitSettings.WeekLimit = settings.Limits.WeekLimit;
                limitSettings.MonthLimit = settings.Limits.MonthLimit;

                // Times are kept as whole seconds, with any fraction dropped by the cast; for
                // example, 08:30 becomes 30600.
                limitSettings.TimeFrom = (int)settings.Limits.TimeFrom.TotalSeconds;
                limitSettings.TimeTo = (int)settings.Limits.TimeTo.TotalSeconds;

                limitSettings.DaysOfWeekMask = settings.Limits.DaysOfWeek.ToDaysOfWeekMask();
            }


            // Joins the map to the settings table and filters by player; SingleOrDefault runs
            // synchronously and throws if the player maps to more than one settings row.
            var multiscreenSettings = _context.PlayerMultiscreenSettingsEntityPlayerEntityMap
                .Join(_context.PlayerMultiscreenSettingsEntities, m => m.SettingsId, s => s.Id, (m, s) => new {m, s})
                .Where(h => h.m.PlayerId == playerId)
                .Select(h => h.s).SingleOrDefault();

            if (multiscreenSettings == null)
            {
                // A new row gets the master address as a string, or empty, and the None mode when
                // no mode is given. The player must have a ClientID, since .Value throws on null.
                multiscreenSettings = new PlayerMultiscreenSettingsEntity
                {
                    MasterPlayerIPAddressStr = settings?.MultiscreenSettings?.MasterPlayerIPAddress?.ToString() ?? string.Empty,
                    MultiscreenModeId = settings?.MultiscreenSettings?.MultiscreenMode ?? PlayerMultiscreenModeStrings.None,
                    OwnedByClientId = player.ClientID.Value,
                };
                _context.PlayerMultiscreenSettingsEntities.Add(multiscreenSettings);

                // This save also flushes every change staged above, and it happens before
                // multiscreenSettings.Id is read into the map row.
                await _context.SaveChangesAsync();

                var settingsMap  = new PlayerMultiscreenSettingsEntityPlayerEntityMap
                {
                    PlayerId = playerId,
                    SettingsId = multiscreenSettings.Id
                };

                _context.PlayerMultiscreenSettingsEntityPlayerEntityMap.Add(settingsMap);
            }

            // Values missing from the settings fall back to what the row already holds, so a null
            // address or mode never overwrites a stored one.
            multiscreenSettings.MasterPlayerIPAddressStr = settings?.MultiscreenSettings?.MasterPlayerIPAddress?.ToString() ?? multiscreenSettings.MasterPlayerIPAddressStr;
            multiscreenSettings.MultiscreenModeId = settings?.MultiscreenSettings?.MultiscreenMode ?? multiscreenSettings.MultiscreenModeId;

            await UnitOfWork.SaveChangesAsync();
        }

    }
}
