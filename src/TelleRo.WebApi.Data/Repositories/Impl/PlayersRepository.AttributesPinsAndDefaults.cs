using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Core.Models;
using TelleRo.Cms.EF.Entities;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public partial class PlayersRepository : BaseRepository<player>, IPlayersRepository
    {
        /// <summary>
        /// Returns one entry per distinct requested value; the value is every matching player ID
        /// for that client, or null when nothing matched, and an unknown `playerAttribute` gives an
        /// empty dictionary.
        /// </summary>
        public Dictionary<string, Guid[]> GetPlayerIdsByAttribute(Guid clientId, string playerAttribute,
            string[] playerAttributesArray)
        {
            // Starts empty so that an attribute name matching no case falls through to an empty
            // result.
            IEnumerable<KeyValuePair<string, Guid>> matches = Enumerable.Empty<KeyValuePair<string, Guid>>();

            // Joins each of the client's players to its playerdata row; the query is not run here
            // but is enumerated inside the in-memory GroupJoin below, which fetches the client's
            // rows and matches them there.
            var filteredPlayers = _context.players.Join(_context.playerdatas,
                p => p.PlayerID, pd => pd.PlayerID,
                (p, pd) => new
                {
                    p,
                    pd,
                })
                .Where(pj => pj.p.ClientID == clientId)
                .Select(a => new PlayerAttributeJoin
                {
                    PlayerId = a.pd.PlayerID,
                    PlayerName = a.p.Name,
                    StoreNumber = a.pd.StoreNumber,
                    SubDivCode = a.pd.SubdivisionCode
                });

            switch (playerAttribute)
            {
                case "player-name":
                    // Left-joins each requested name to players with that exact name; the default
                    // string comparer is ordinal and case-sensitive, and a name with no player
                    // yields one pair carrying Guid.Empty.
                    matches = playerAttributesArray
                        .GroupJoin(filteredPlayers,
                            a => a,
                            pJ => pJ.PlayerName,
                            (a, pJoin) => new
                            {
                                PlayerName = a,
                                PlayerObj = pJoin
                            })
                        .SelectMany(a => a.PlayerObj.DefaultIfEmpty(),
                            (a, p) => new KeyValuePair<string, Guid>(a.PlayerName, p != null ? p.PlayerId : Guid.Empty));
                    break;
                case "store-number":
                    var storeNumber = 0;
                    // Strings that fail int.TryParse are dropped and never become keys;
                    // `storeNumber` is read by Select right after Where passes the same element,
                    // and ToArray fixes the parsed values before the join.
                    matches = playerAttributesArray.Where(x => int.TryParse(x, out storeNumber)).Select(sn => storeNumber).ToArray()
                        .GroupJoin(filteredPlayers,
                            a => (int?)a,
                            pdJ => pdJ.StoreNumber,
                            (a, pJoin) => new
                            {
                                StoreNumber = a,
                                PlayerObj = pJoin
                            })
                        .SelectMany(a => a.PlayerObj.DefaultIfEmpty(),
                            (a, p) => new
                            {
                                a.StoreNumber,
                                p
                            })
                        .Where(a => a.p == null || a.p.StoreNumber.HasValue)
                        .Select(a => new KeyValuePair<string, Guid>(a.StoreNumber.ToString(),
                            a.p != null ? a.p.PlayerId : Guid.Empty));
                    break;
                case "subdiv-code":
                    // Same left join as for names, but on subdivision code with ordinal
                    // comparison.
                    matches = playerAttributesArray.GroupJoin(filteredPlayers, a => a, pdJ => pdJ.SubDivCode,
                            (a, pJoin) => new
                            {
                                SubDivCode = a,
                                PlayerObj = pJoin
                            })
                        .SelectMany(a => a.PlayerObj.DefaultIfEmpty(),
                            (a, p) => new KeyValuePair<string, Guid>(a.SubDivCode, p != null ? p.PlayerId : Guid.Empty));
                    break;
            }

            // Grouping merges repeated requests: "A" sent twice, matching player P1 once, gives
            // two pairs and the array [P1, P1].
            return matches
                .GroupBy(x => x.Key)
                .ToDictionary(x => x.Key, x =>
                {
                    // A Guid.Empty marks a requested value with no player, so that key maps to
                    // null rather than to an array.
                    if (!x.Any(y => y.Value == Guid.Empty))
                    {
                        return x.Select(p => p.Value).ToArray();
                    }

                    return null;
                });
        }

        public IReadOnlyCollection<Guid> GetPlayerIdsUsingSpecialPlaylistByPlaylistId(Guid playlistId)
        {
            // Collects the IDs of players whose special-event playlist rows point at this
            // playlist; Distinct removes repeats when a player has several such rows.
            var playerIdsWithThisPeriodEvent = _context.specialeventsplaylists.Where(spep => spep.PlaylistId == playlistId)
               .Select(spep => spep.PlayerId);

            if (playerIdsWithThisPeriodEvent == null)
            {
                return Enumerable.Empty<Guid>().ToList().AsReadOnly();
            }

            return playerIdsWithThisPeriodEvent.Distinct().ToList().AsReadOnly();
        }

        public Task<Guid> GetPlayerPlayerIdByPinAsync(int licensePin)
        {
            // Joins PINs to player licenses on license key; SingleOrDefaultAsync completes with
            // Guid.Empty when no PIN matches and faults if several licenses share it.
            return _context.license_pin.Join(_context.playerlicenses,
                pin => pin.LicenseKey,
                l => l.LicenseKey,
                (pin, l) => new
                {
                    pin,
                    l
                })
                .Where(h => h.pin.Pin == licensePin)
                .Select(h => h.l.PlayerID).SingleOrDefaultAsync();
        }
        
        public bool GetRemoteSchedhuleAllowedByPlayerId(Guid playerId)
        {
            // SingleOrDefault throws if the player has more than one playerdata row.
            PlayerData playerdata = _context.playerdatas.Where(pd => pd.PlayerID == playerId).SingleOrDefault();
            if (playerdata == null)
            {
                // A player without playerdata is treated as not allowing remote schedule control.
                return false;
            }
            return playerdata.RemoteScheduleControlAllowed;
        }

        public void RemovePlaylistsByPlaylistId(Guid playerId, IReadOnlyCollection<Guid> removedSchedulesPlaylistIds)
        {
            // Contains on the collection becomes a SQL IN list; an empty collection selects
            // nothing, so nothing is removed.
            var playlistsToDelete = _context.playlistexts.Where(
                p => p.PlayerID == playerId && removedSchedulesPlaylistIds.Contains(p.PlaylistID)
            );
            // Only marks the rows as deleted in the context; they are deleted when the context is
            // saved.
            _context.playlistexts.RemoveRange(playlistsToDelete);
        }

        public void SetPlayerPinByLicenseId(Guid licenseKey, int newPin)
        {
            // Upserts the PIN for a license key; SingleOrDefault throws if the key already has
            // several PIN rows.
            var licensePin = _context.license_pin
                .SingleOrDefault(x => x.LicenseKey == licenseKey);
            if (licensePin != null)
            {
                // Changing the tracked entity is enough; the update is written on the next save.
                licensePin.Pin = newPin;
            }
            else
            {
                // No row yet for this key, so a new one is queued for insert.
                _context.license_pin.Add(new license_pin
                {
                    LicenseKey = licenseKey,
                    Pin = newPin
                });
            }
        }


        private void AddDefaultRemoteCtrlSettings(Guid playerId)
        {
            // Queues one settings row with a fresh ID: check delay 900, downloads between 09:00
            // and 23:00, updates between 02:00 and 06:00.
            _context.RemoteCtrlSettings.Add(new RemoteCtrlSettings
            {
                Id = Guid.NewGuid(),
                PlayerId = playerId,
                CheckDelay = 900,
                DownloadStart = TimeSpan.FromHours(9),
                DownloadEnd = TimeSpan.FromHours(23),
                UpdateStart = TimeSpan.FromHours(2),
                UpdateEnd = TimeSpan.FromHours(6),
                ReleaseType = DEFAULT_RELEASE_TYPE
            });
        }

        private void AddDefaultZoneLayoutsForPlayer(Guid playerId, int volume)
        {
            // Queues four layout rows, one per ZoneCode, each with its own new ZoneID, the given
            // volume, zero position and size, and a 10-second default duration; only this player
            // zone gets 5 for each fade value.
            _context.corezonelayouts.Add(new corezonelayout
            {
                PlayerID = playerId,
                ZoneID = Guid.NewGuid(),
                Volume = volume,
                X = 0,
                Y = 0,
                Z = (int)ZoneCode.Player,
                Width = 0,
                Height = 0,
                BgFadeIn = 5,
                BgFadeOut = 5,
                FadeCross = 5,
                FadeIn = 5,
                FadeOut = 5,
                DefaultDurationS = 10
            }
            );
            // Background zone: every fade value is 0.
            _context.corezonelayouts.Add(new corezonelayout
            {
                PlayerID = playerId,
                ZoneID = Guid.NewGuid(),
                Volume = volume,
                X = 0,
                Y = 0,
                Z = (int)ZoneCode.Background,
                Width = 0,
                Height = 0,
                BgFadeIn = 0,
                BgFadeOut = 0,
                FadeCross = 0,
                FadeIn = 0,
                FadeOut = 0,
                DefaultDurationS = 10
            }
            );
            // Background-video zone: every fade value is 0.
            _context.corezonelayouts.Add(new corezonelayout
            {
                PlayerID = playerId,
                ZoneID = Guid.NewGuid(),
                Volume = volume,
                X = 0,
                Y = 0,
                Z = (int)ZoneCode.BackgroundVideo,
                Width = 0,
                Height = 0,
                BgFadeIn = 0,
                BgFadeOut = 0,
                FadeCross = 0,
                FadeIn = 0,
                FadeOut = 0,
                DefaultDurationS = 10
            }
            );
            // Combined player-and-video zone: every fade value is 0.
            _context.corezonelayouts.Add(new corezonelayout
            {
                PlayerID = playerId,
                ZoneID = Guid.NewGuid(),
                Volume = volume,
                X = 0,
                Y = 0,
                Z = (int)ZoneCode.PlayerAndVideo,
                Width = 0,
                Height = 0,
                BgFadeIn = 0,
                BgFadeOut = 0,
                FadeCross = 0,
                FadeIn = 0,
                FadeOut = 0,
                DefaultDurationS = 10
            }
            );
        }

        private bool CheckPlayerCompatibleWithPlaylistByCopyrightType(Guid playerId, Guid playlistId)
        {
           
            var playerCopyrightType = GetPlayerCopyrightType(playerId);
            
            if (!playerCopyrightType.HasValue)
            {
                return false;
            }
          
            Guid[] compatiblePlaylistTypes = null;
            // The nullable Guid prints in lowercase "D" format, so it is uppercased to compare
            // with the case labels.
            switch (playerCopyrightType.ToString().ToUpper())
            {
                // Each recognised player type allows its own playlist family, the user copy of it,
                // and plain user playlists.
                case "79F40A17-D77E-4859-A8CE-0BFE50D9715F":
                    compatiblePlaylistTypes = new[]
                    {
                        PlaylistCopyrightTypes.RaoVois,
                        PlaylistCopyrightTypes.UserCopyOfRaoVois,
                        PlaylistCopyrightTypes.User
                    };
                    break;
                case "73F4C1F0-325C-4B4A-857A-B3D9C41A50EE":
                    compatiblePlaylistTypes = new[]
                    {
                        PlaylistCopyrightTypes.TelleRo,
                        PlaylistCopyrightTypes.UserCopyOfTelleRo,
                        PlaylistCopyrightTypes.User
                    };
                    break;
                case "E347D5C1-8756-4E6A-BEDF-C25B744E6B6F":
                    compatiblePlaylistTypes = new[]
                    {
                        PlaylistCopyrightTypes.TelleRoPlus,
                        PlaylistCopyrightTypes.UserCopyOfTelleRoPlus,
                        PlaylistCopyrightTypes.User
                    };
                    break;
                case "E50E6DF7-150F-4691-B9F3-77D249F915FD":
                    compatiblePlaylistTypes = new[]
                    {
                        PlaylistCopyrightTypes.Brasalin,
                        PlaylistCopyrightTypes.UserCopyOfTelleRoPremium,
                        PlaylistCopyrightTypes.User
                    };
                    break;
                default:
                    // Any other player type is compatible only with user playlists.
                    compatiblePlaylistTypes = new[] { PlaylistCopyrightTypes.User };
                    break;
            }                                    
            var playlistCopyright =
                _context.bundle_settings.SingleOrDefault(x => x.BundleID == playlistId)?.CopyrightType;
            
            return playlistCopyright.HasValue && compatiblePlaylistTypes.Contains(playlistCopyright.Value);
        }

    }
}
