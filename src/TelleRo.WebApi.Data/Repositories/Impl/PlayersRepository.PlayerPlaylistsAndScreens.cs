using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Dto.Dal.Music;
using TelleRo.Cms.Dto.Dal.Music.Playlists;
using TelleRo.Cms.Dto.Dal.Players.PlayerSettings;
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.EF.Entities.PlayerMultiscreen;
using TelleRo.WebApi.Data.Models.Players;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public partial class PlayersRepository : BaseRepository<player>, IPlayersRepository
    {
        /// <summary>
        /// The inner join drops any playlist whose BundleID has no matching bundle row, and the
        /// result is returned as an array.
        /// </summary>
        public async Task<IEnumerable<PlaylistData>> GetPlayerPlaylists(Guid playerId)
        {
            var query =
                from playlist in GetRepositoryQueryable<playlistext>()
                join bundle in GetRepositoryQueryable<Bundle>()
                    on playlist.BundleID equals bundle.BundleID
                where playlist.PlayerID == playerId
                select new { bundle, playlist };
            // The projection runs after ToListAsync, so Convert.ToByte and
            // TimeSpan.FromMilliseconds execute in .NET rather than in SQL. Convert.ToByte throws
            // OverflowException if WeekDays holds a value above the byte range.
            return (await query.ToListAsync())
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
                    Duration = TimeSpan.FromMilliseconds(x.bundle.DurationMs),
                })
                .ToArray();
        }
        
        /// <summary>
        /// Get the SpecialEvent playlist of a player
        /// </summary>
        /// <param name="playerId">The id of the player</param>
        /// <returns>The SpecialEvent playlist</returns>
        public async Task<IEnumerable<DbSpecialEventPlaylist>> GetPlayerSpecialEventPlaylist(Guid playerId)
        {
            var player = await GetRepositoryQueryable().Where(p => p.PlayerID == playerId).FirstOrDefaultAsync();
            IReadOnlyCollection<Guid> compatiblePlaylistCopyrights;
            if (player?.Copyright == (int)SupPlatCopyType.CHiLD)
            {
                compatiblePlaylistCopyrights = new[] { CopyRightEnumHelper.EnumToGuid(CopyrightEnum.Child) };
            }
            else
            {
                compatiblePlaylistCopyrights = new[]
                {
                    CopyRightEnumHelper.EnumToGuid(CopyrightEnum.Entscheider),
                    CopyRightEnumHelper.EnumToGuid(CopyrightEnum.Mankeel),
                    CopyRightEnumHelper.EnumToGuid(CopyrightEnum.Orbital)
                };
            }

            // Contains on the local Guid array becomes an IN filter in the query. Each matching
            // assigned bundle yields its own DbSpecialEventPlaylist with one content item. The
            // result is not turned into an array, so the in-memory Select runs again on every
            // enumeration and builds new objects each time.
            return (await GetRepositoryQueryable<AssignedBundle>()
                    .Where(a => a.Playlist.PlayerID == playerId)
                    .Join(GetRepositoryQueryable<Bundle>()
                            .Where(x => compatiblePlaylistCopyrights.Contains(x.Copyright)),
                        a => a.BundleID, x => x.BundleID, (a, x) => new {a, x})
                    .ToListAsync())
                .Select(x => new DbSpecialEventPlaylist
                {
                    PlaylistIds = x.a.Playlist.ID.ToString(),
                    PlaylistContent = new[]
                    {
                        new PlaylistContent
                        {
                            DurationMs = x.x.DurationMs,
                            MediaName = x.x.Name,
                            MediaType = 5,
                            FileName = x.x.Video,
                        }
                    },
                });
        }

        /// <summary>
        /// Get the settings for the player identified by playerId
        /// </summary>
        /// <param name="playerId">The id of the player</param>
        /// <param name="settings">The player settings</param>
        public async Task PopulatePlayerSettings(Guid playerId, DbPlayerSettings settings)
        {
            // IsForApp keeps only portrait stacks (width less than height). Otherwise square and
            // landscape stacks are kept, so a layout never falls into both groups.
            var assignedScreensQuery = GetRepositoryQueryable<corezonelayout>()
                .Where(z => z.PlayerID == playerId);
            if (settings.IsForApp)
                assignedScreensQuery = assignedScreensQuery.Where(z => z.StackWidth < z.StackHeight);
            else
                assignedScreensQuery = assignedScreensQuery.Where(z => z.StackWidth >= z.StackHeight);

            // The sort happens in memory after loading. Screen number comes first, then position,
            // so index 0 is the lowest-numbered screen.
            var assignedScreens = (await assignedScreensQuery.ToListAsync())
                .OrderBy(z => z.Screen)
                .ThenBy(z => z.StartX)
                .ThenBy(z => z.StartY)
                .ToArray();
            
            corezonelayout assignedScreen = null;
            // Stores the candidate in the captured assignedScreen and reports whether it was
            // non-null. This lets a lookup and a null check share one condition. Each call
            // overwrites assignedScreen, so it always holds the most recent candidate.
            var setAssignedScreen = new Func<corezonelayout, bool>(candidateScreen =>
            {
                assignedScreen = candidateScreen;
                return candidateScreen != null;
            });
            // screenIndex is 1 only when at least one screen exists and this is not a sub-player;
            // otherwise it is 0. For example, a main player with screens 1 and 2 gets 1, so the
            // selection below looks at the second screen.
            var screenIndex = setAssignedScreen(assignedScreens.FirstOrDefault()) ? (settings.IsForSubPlayer ? 0 : 1) : 0;

            if (settings.IsForSubPlayer)
            {
                settings.ScaleOutput = ScaleOutput.None;
            }
            else if (settings.MultiscreenEnabled)
            {
                settings.ScaleOutput = ScaleOutput.Scale;
                // Multiscreen needs at least two assigned screens. The layout size comes from the
                // second screen in sort order, and the window whose Screen is 1 is marked primary.
                if (setAssignedScreen(assignedScreens.Skip(1).FirstOrDefault()))
                {
                    settings.MultiscreenDisplay = new MultiscreenDisplay
                    {
                        LayoutWidth = assignedScreen.StackWidth,
                        LayoutHeight = assignedScreen.StackHeight,
                        Displays = assignedScreens
                            .Select(z => new MultiscreenDisplayWindow
                            {
                                Width = z.Width,
                                Height = z.Height,
                                Left = z.StartX,
                                Top = z.StartY,
                                IsPrimary = z.Screen == 1,
                            })
                            .ToArray()
                    };
                }
                else
                {
                    // With fewer than two screens, multiscreen is switched off, which sends the
                    // selection logic below to its single-screen branch.
                    settings.MultiscreenEnabled = false;
                }
            }
            else
            {
                settings.ScaleOutput = ScaleOutput.Scale;
            }

            if (settings.MultiscreenEnabled && !settings.IsForSubPlayer)
            {
                settings.TurnOffScreenEnabled = false;
                settings.PlayerScreenSelection = 0;
                // Sets bits 10 through 19, giving 2^20 − 2^10 = 1047552.
                for (var index = 10; index < 20; ++index)
                    settings.PlayerScreenSelection |= 1 << index;
            }
            else
            {
                // When a screen exists at screenIndex and this is not a sub-player, the result is
                // a single bit. For example, Screen 2 gives 1 << 9 = 512. With only one screen and
                // screenIndex 1, Skip finds nothing and the value falls back to 1. A sub-player
                // always gets 0.
                settings.PlayerScreenSelection = (setAssignedScreen(assignedScreens.Skip(screenIndex).FirstOrDefault()) && !settings.IsForSubPlayer) ? 1 << (7 + assignedScreen.Screen) : screenIndex;
            }

            // The helpers below only define work. They are awaited one after another at the end,
            // because EF6 does not allow concurrent async operations on one context.
            var setLimitSettings = new Func<Task>(async () =>
            {
                var playerLimit = await GetRepositoryQueryable<playerlimit>().Where(pl => pl.PlayerID == playerId).FirstOrDefaultAsync();
                if (playerLimit != null)
                {
                    settings.TrialDays = playerLimit.TrialDays;
                    // A TrialDays value of -1 leaves TrialEndDate at default(DateTime). Any other
                    // value stores the end date with its time part removed.
                    settings.TrialEndDate = playerLimit.TrialDays == -1 ? default(DateTime) : playerLimit.EndDate.Date;
                }
                else
                {
                    // Without a limit row, only TrialDays is reset and TrialEndDate keeps whatever
                    // the caller passed in.
                    settings.TrialDays = 0;
                }
            });

            var setAutoGreetingSettings = new Func<Task>(async () =>
            {
                var autoGreetingCount = await GetRepositoryQueryable<autogreeting>().Where(ag => ag.ID == playerId).CountAsync();
                // Auto-greeting is enabled when at least one autogreeting row has an ID equal to
                // the player id.
                settings.AutoGreetingEnabled = autoGreetingCount > 0;
            });

            var setCompanionSettings = new Func<Task>(async () =>
            {
                var playerGoogleCategoryCount = await GetRepositoryQueryable<playergooglecategory>()
                    .Where(x => x.PlayerID == playerId)
                    .CountAsync();

                // Companion is enabled by the presence of any Google category row for the player.
                // Pivot and speed always come from the player's company.
                settings.CompanionEnabled = playerGoogleCategoryCount > 0;
                var player = await GetRepositoryQueryable<player>().Where(p => p.PlayerID == playerId).FirstOrDefaultAsync();
                var company = await GetRepositoryQueryable<company>().Where(c => c.ID == player.CompanyID).FirstOrDefaultAsync();
                settings.CompanionPivot = company.CompanionFactor;
                settings.CompanionSpeed = company.CompanionSpeed;
            });

            var setMultiscreenAdSettings = new Func<Task>(async () =>
            {
                // Only enabled entries that have media count as multiscreen ad media.
                var multiscreenAdMediaList = await GetRepositoryQueryable<PlayerMultiscreenMediaExtEntity>()
                    .Where(pke => pke.PlayerMultiscreenSettingsID == playerId && pke.Media != null && pke.Enabled)
                    .ToListAsync();
                settings.MultiscreenAdMediaCount = multiscreenAdMediaList.Count;
                settings.MultiscreenAdMedia = multiscreenAdMediaList
                    .Select(x => new DbMediaFile
                    {
                        MediaName = NameHelper.SplitNameOfPlaylistEntity(x.Media.Name),
                        FileName = x.Media.Video
                    })
                    .ToArray();
                // The durations are kept in list order, so the nth number pairs with the nth media
                // file, for example "10,15".
                settings.MultiscreenAdMediaDurations = string.Join(",",
                    multiscreenAdMediaList.Select(x => x.DurationSec));

                // FirstAsync throws InvalidOperationException when no row matches, so a player
                // without ad settings fails here rather than getting defaults.
                var multiscreenAdSettings = await GetRepositoryQueryable<playermsadsettings>()
                    .Where(x => x.MultiscreenSettingsID == playerId)
                    .FirstAsync();
                settings.MultiscreenAdColor = multiscreenAdSettings.InfoBarBackgroundColor;
                settings.MultiscreenAdSpan = multiscreenAdSettings.MultiscreenSpan;

                // The settings row is found through the map table that links settings ids to
                // player ids.
                var multiscrenAdsSettings = await GetRepositoryQueryable<PlayerMultiscreenSettingsEntity>().Where(x => _context.PlayerMultiscreenSettingsEntityPlayerEntityMap.Any(m => m.SettingsId == x.Id && m.PlayerId == playerId)).FirstAsync();
                // A set MinimumAdSequenceDurationMinutes wins; otherwise the orbital minimum is
                // used.
                settings.MinimumMediaListDurationMinutes = multiscrenAdsSettings.MinimumAdSequenceDurationMinutes == null
                    ? multiscrenAdsSettings.MinimumOrbitalAdSequenceDurationMinutes
                    : multiscrenAdsSettings.MinimumAdSequenceDurationMinutes.Value;

                // The offline sequence is considered only when no enabled ad media exists. When it
                // applies, it replaces count, media, durations, color and span with one offline
                // item. MultiscreenAdOffline is assigned only in this branch.
                if (settings.MultiscreenAdMediaCount == 0)
                {
                    settings.MultiscreenAdOffline = multiscrenAdsSettings.OfflineAdSequenceEnabled;
                    if (settings.MultiscreenAdOffline)
                    {
                        settings.MultiscreenAdMediaCount = 1;
                        settings.MultiscreenAdMedia = new[] {
                            new DbMediaFile
                            {
                                MediaName = multiscrenAdsSettings.OfflineAdSequenceMediaName,
                                FileName = multiscrenAdsSettings.OfflineAdSequenceMediaVideo
                            }
                        };
                        settings.MultiscreenAdMediaDurations = multiscrenAdsSettings.OfflineAdSequenceMediaDurationSec.ToString();
                        settings.MultiscreenAdColor = multiscrenAdsSettings.OfflineAdSequenceMediaBackgroundColor;
                        settings.MultiscreenAdSpan = multiscrenAdsSettings.OfflineAdSequenceMediaNameSpan;
                    }
                }
            });

            // These run in order, and the multiscreen-ad step runs last among them, so its
            // FirstAsync failures surface after the earlier fields are already set.
            await setLimitSettings();
            await setAutoGreetingSettings();
            await setCompanionSettings();
            await setMultiscreenAdSettings();
            settings.PlayerConfiguration = await GetRepositoryQueryable<playerconfiguration>().Where(x => x.PlayerID == playerId).FirstOrDefaultAsync();
            var configurationId = (await GetRepositoryQueryable<player>().Where(p => p.PlayerID == playerId).FirstAsync()).ConfigurationID;
            var configuration = await GetRepositoryQueryable<configuration>().Where(x => x.ID == configurationId).FirstOrDefaultAsync();
            // A non-null InforBarCss on the player's own configuration overrides the shared
            // configuration's InfoBarCss.
            settings.InfoBarCss = settings.PlayerConfiguration?.InforBarCss ?? configuration.InfoBarCss;
        }
    }
}
