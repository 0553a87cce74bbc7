/*
 * Reads player data through the shared Entity Framework context `_context`: license lookups by key
 * or PIN, player lists, per-player settings, status counters, back-office settings links,
 * diagnostics and visitor statistics. The two list methods share one pattern. A single joined SQL
 * query selects the players and their optional related rows. The result is loaded into an array,
 * and the player ids it yields drive batched follow-up queries whose rows are indexed in
 * dictionaries. The `DbPlayerListInfo` objects are then assembled in memory from those
 * dictionaries. Lookups that find no row return null or a default object. The PIN lookup is the
 * exception: it throws when the PIN is missing or not positive.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.Core.Extensions;
using TelleRo.Cms.Dto.Dal.Players;
using TelleRo.Cms.Dto.Dal.Players.PlayerSettings;
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.EF.Entities.Extensions;
using TelleRo.WebApi.Data.Extensions;
using TelleRo.WebApi.Data.Models.Players;
using TelleRo.Dto.Dal.Players;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    /// <summary>
    ///     Репозиторий данных по управлению видимостью плееров.
    /// </summary>
    public partial class PlayersRepository : BaseRepository<player>, IPlayersRepository
    {
        #region Methods

        /// <summary>
        ///     Получить License плеера по Id
        /// </summary>
        /// <param name="licenseId"></param>
        /// <returns></returns>
        public async Task<DbLicenseSettings> GetPlayerLicenseByIdAsync(Guid licenseId)
        {
            // Stays null when no license row has this key, so callers get null rather than an
            // exception for an unknown id.
            DbLicenseSettings result = null;

            // The Guid argument is matched against `LicenseKey`, not a separate id column. If
            // several rows share the key, `FirstOrDefaultAsync` takes whichever the database
            // returns first.
            var playerLicense = await _context.playerlicenses.FirstOrDefaultAsync(x => x.LicenseKey == licenseId);

            // The stored create and expire values are converted with the `ToDateTime` extension.
            // `PinCode` is left unset here because this query does not read the PIN table.
            if (playerLicense != null)
            {
                result = new DbLicenseSettings
                {
                    Active = playerLicense.LicenseActive,
                    Create = playerLicense.CreateDate.ToDateTime(),
                    Email = playerLicense.LicenseEmail,
                    Expired = playerLicense.ExpireDate.ToDateTime(),
                    Key = playerLicense.LicenseKey,
                    Name = playerLicense.LicenseName
                };
            }

            // Null means no license was found for the key.
            return result;
        }

        /// <summary>
        /// Получает лицензию по ПИН-кода
        /// </summary>
        /// <param name="licensePin">ПИН-код</param>
        /// <returns></returns>
        public DbLicenseSettings GetPlayerLicenseByPin(int? licensePin)
        {
            // The check rejects null, zero and negative PINs before any query runs, so a PIN of 0
            // or -5 throws `ArgumentException` instead of returning null.
            if (licensePin == null
                || licensePin.Value <= 0)
            {
                throw new ArgumentException("Не задан ключ лицензии плеера", nameof(licensePin));
            }

            // This is an inner join from PIN rows to license rows on `LicenseKey`. A PIN whose key
            // has no license row therefore produces nothing, and the method returns null. Only the
            // first matching row is used if a PIN appears more than once.
            var license = _context.license_pin
                .Join(_context.playerlicenses,
                    lp => lp.LicenseKey,
                    pl => pl.LicenseKey,
                    (lp, pl) => new
                    {
                        lp,
                        pl,
                    })
                .Where(x => x.lp.Pin == licensePin.Value)
                .Select(x => new
                {
                    Active = x.pl.LicenseActive,
                    Create = x.pl.CreateDate,
                    Email = x.pl.LicenseEmail,
                    Expired = x.pl.ExpireDate,
                    Key = x.pl.LicenseKey,
                    Name = x.pl.LicenseName,
                    PinCode = x.lp.Pin,
                })
                .FirstOrDefault();

            // Null is returned when no joined PIN/license pair matched.
            DbLicenseSettings result = null;
            if (license != null)
            {
                // This is the only license mapping in the file that fills `PinCode`, taken from
                // the PIN table row.
                result = new DbLicenseSettings
                {
                    Active = license.Active,
                    Create = license.Create.ToDateTime(),
                    Email = license.Email,
                    Expired = license.Expired.ToDateTime(),
                    Key = license.Key,
                    Name = license.Name,
                    PinCode = license.PinCode
                };
            }

            // The result is null or a fully filled `DbLicenseSettings`, including the PIN it was
            // found by.
            return result;
        }

        /// <summary>
        ///     Получить список плееров по их guid'ам
        /// </summary>
        /// <param name="playerIds">Коллекцияidентификаторов плееров</param>
        /// <returns></returns>
        public IQueryable<player> GetPlayers(Guid[] playerIds)
            => GetRepositoryQueryable<player>().Where(p => playerIds.Contains(p.PlayerID));

        /// <summary>
        ///     Получить доступыне для пользователя адреса плееров
        /// </summary>
        /// <param name="user">Данные пользователя</param>
        public async Task<IQueryable<DbPlayerAddress>> GetPlayersAddressesAsync(IUser user)
        {
            // The projection is built but not executed. It covers all players until the non-admin
            // filter below narrows it.
            var query = _context.players
                .Select(x => new DbPlayerAddress
                {
                    PlayerId = x.PlayerID,
                    Group = x.Group,
                    Client = x.Client,
                    Name = x.Name,
                    Address = x.Address,
                    Settings = x.Settings
                });

            // Admins see every player. Other users see only their own location's player and
            // players in the same group.
            if (!user.IsAdmin)
            {
                // The user's `LocationId` is treated as a player id. That player's "Group"
                // property sets which other players are visible.
                var playerId = user.LocationId;

                // This lookup runs synchronously against the database before the returned query is
                // built. `Include` brings the lookup row so its title can be compared.
                var propGroup = _context.playerproperties
                    .Include(x => x.lookup_properties)
                    .FirstOrDefault(x => x.PLAYER_ID == playerId && x.lookup_properties.PropertyTitle == "Group");
                // `group` is null when the location player has no "Group" property.
                var group = propGroup?.PropertyValue;

                // The `x.Group != null` term stops a null `group` from matching every player that
                // has no group. In that case the user sees only their own player. Example: `group`
                // = "A" shows the own player plus all players whose `Group` is "A".
                query = query.Where(x => x.PlayerId == playerId || (group == x.Group && x.Group != null));
            }

            // The query is wrapped in a completed task and is still not executed. It runs when the
            // caller enumerates it.
            return await Task.FromResult(query);
        }

        /// <summary>
        ///     Получить список плееров с их графиком работы
        /// </summary>
        /// <param name="user">Пользователь CMS</param>
        /// <param name="copyrightTypeId">Id вида права</param>
        /// <param name="isActive">
        ///     Флаг активности плеера
        ///     (true - только активные плеера, false - только неактивные, null - все).
        /// </param>
        /// <param name="playlists">Включать ли листы</param>
        /// <param name="full">Включать в полном объёме или только минимальный набор информации. </param>
        /// <param name="readOffline">Флаг чтения оффлайн плееров</param>
        /// <param name="tagIds">массив ID тэгов, которые необходимо исключить из результата</param>
        public async Task<IEnumerable<DbPlayerListInfo>> GetPlayersAsync(
            IUserInfo user,
            Guid? copyrightTypeId = null,
            bool isActive = true,
            bool playlists = false,
            bool full = false,
            bool readOffline = false,
            long[] tagIds = null)
        {
            // Local aliases for the context sets. They stay `IQueryable`, so the composed query
            // below becomes one SQL statement.
            var player = _context.players;
            var playerGroup = _context.playergroups;
            var currentClient = _context.currentclientsforplayers;

            // `playerExclusion` and `playerExclusionMap` are used twice: for tag filtering in the
            // main query, and, in the full branch, to build each player's exclusion list.
            var playerExclusion = _context.PlayerExclusion;
            var playerExclusionMap = _context.PlayerExclusionMap;

            var playerSchedules = _context.playerschedules;
            var playerStatuses = _context.playerstatus;
            var playerLicenses = _context.playerlicenses;
            var playerSettings = _context.playersettings;

            // This placeholder sequence has the same element type as the tag join. It lets the
            // query below keep a single shape; it is replaced only when tag ids are given.
            var exclusions = playerExclusion.Select(w => default(PlayerExclusionMap));

            // For each exclusion row carrying one of the tags, the join yields its map rows.
            // Players named in those rows are dropped by the `exx == null` condition below. An
            // empty or null `tagIds` skips this step.
            if (tagIds != null && tagIds.Any())
            {
                exclusions = _context.PlayerExclusion
                    .Where(w => tagIds.Contains(w.TagsId))
                    .Join(
                        _context.PlayerExclusionMap,
                        p => p.Id,
                        v => v.PlayerExclusionId,
                        (p, v) => v);
            }

            // Формируем выборку к контексту без применения типа права
            var query =
                from p in player
                join pgg in playerGroup on p.Group equals pgg.GroupId into ppgg
                from pg in ppgg.DefaultIfEmpty()
                join c in currentClient on p.PlayerID equals c.PlayerID into pc
                join s in playerSettings on p.PlayerID equals s.playerid into ps
                from pcc in pc.DefaultIfEmpty()
                from pss in ps.DefaultIfEmpty()
                join l in playerLicenses on p.LicenseKey equals l.LicenseKey into pl
                from pll in pl.DefaultIfEmpty()
                join ph in playerStatuses on p.PlayerID equals ph.PlayerID into cph
                from prr in cph.DefaultIfEmpty()
                join e in exclusions on p.PlayerID equals e.PlayerId into pex
                from exx in pex.DefaultIfEmpty()
                where exx == null && p.LicenseKey != null && (readOffline || prr != null && prr.Status) &&
                      pll.LicenseActive == isActive
                select new
                {
                    // Each row pairs the player with its related records. Any left-joined record
                    // without a match is null, so later code checks each one for null. A player
                    // with several matching rows in a joined table appears once per combination.
                    Player = p,
                    Exclusion = exx,
                    PlayerGroup = pg,
                    CurrentClient = pcc,
                    PlayerLicensing = pll,
                    PlayerStatus = prr,
                    PlayerSetting = pss
                };

            // Выполняем запрос к контексту
            var players = await query.ToArrayAsync();

            // Получаем идентификаторы плееров
            var payersIds = players.Select(w => w.Player.PlayerID).ToArray();
            // Current playlists are keyed by player id. `ToDictionaryAsync` throws if one of the
            // selected players has more than one current-playlist row.
            var currentPlaylists = await _context.playercurrentplaylist
                .Where(w => payersIds.Contains(w.PlayerID))
                .ToDictionaryAsync(w => w.PlayerID, w => w);

            // Получаем связи плеера с их листами
            var playerHasPlaylist = await _context.playerhasplaylist
                .Where(w => payersIds.Contains(w.PlayerID))
                .ToDictionaryAsync(w => w.PhpId);

            // With `full` false, the loaded playlist links and current playlists are not used;
            // only name, address, client and group are returned.
            if (full)
            {
                // "Выгрузка расписаний всех плееров разом"
                var schedules = await playerSchedules
                    .Where(w => payersIds.Contains(w.PlayerID))
                    .ToArrayAsync();

                // Выгрузка лицензионных данных и кодов для плеераж
                var playerLicensingData = await playerLicenses
                    .Where(w => payersIds.Contains(w.PlayerID))
                    .ToArrayAsync();

                // Группируем расписания плеера по идентификаторам плееров
                var schedulesGroups = schedules.GroupBy(w => w.PlayerID)
                    .ToDictionary(w => w.Key, w => w.Select(s => s));

                // Группируем связанные расписания плеера по идентификаторам плееров
                var plSchedules = schedules.Where(w => w.PlSchedID != null)
                    .Select(w => new { w.PlayerID, PlsID = w.PlSchedID })
                    .GroupBy(w => w.PlayerID, (k, g) => new { PlayerId = k, Ids = g.Select(x => x.PlsID) })
                    .ToDictionary(w => w.PlayerId, w => w.Ids.Cast<Guid>().ToArray());

                // Player–playlist link ids are used to fetch the parent lists attached to each
                // link.
                var phpIds = playerHasPlaylist.Select(w => w.Value.PhpId).ToArray();

                // Выгружаем связанные листы
                var playerParentLists = await _context.playerparentlist
                    .Where(w => phpIds.Contains(w.PhpId))
                    .ToArrayAsync();

                // Группируем листы по идентификаторам подключений
                var parentLists = playerParentLists
                    .GroupBy(w => w.PhpId)
                    .ToDictionary(w => w.Key, w => w.Select(x => x.ParentListId).ToArray());

                // Выгружаем каждый лист плеера
                var playlistsIds = playerHasPlaylist.Select(w => w.Value.PlaylistID).ToArray();

                // Playlists are keyed by id for the indexer lookups below. A missing modification
                // date becomes `DateTime.MinValue`, so a playlist never edited sorts as oldest.
                var lists = await _context.playerplaylists
                    .Where(w => playlistsIds.Contains(w.PlaylistID))
                    .Select(w => new
                    {
                        w.PlaylistID,
                        w.Name,
                        w.Color,
                        LastModifiedDate = w.LastModifiedDate == null ? DateTime.MinValue : w.LastModifiedDate.Value,
                        w.LoadFromReserv
                    })
                    .ToDictionaryAsync(w => w.PlaylistID, w => w);

                // Группируем тэги исключений по идентификатору плеера
                var exclusionsGroups = playerExclusionMap
                    .GroupBy(w => w.PlayerExclusion.PlayerId)
                    .ToDictionary(w => w.Key, w => w.Select(p => p.PlayerExclusion.TagsId));

                // Формируем исключения для каждого плеера
                var exclusionsTagsRaw = await playerExclusion
                    .Where(w => exclusionsGroups.Keys.Contains(w.PlayerId))
                    .ToArrayAsync();

                // The result maps each player id to all tag ids in that player's exclusion rows,
                // and fills `TagIds` of every exclusion entry in the result.
                var exclusionGroupTagsGroups = exclusionsTagsRaw
                    .GroupBy(w => w.PlayerId)
                    .ToDictionary(w => w.Key, w => w.Select(p => p.TagsId));

                // From here on, filtering is LINQ to Objects over the loaded array, not SQL.
                var resultQuery = players.AsQueryable();

                if (copyrightTypeId.HasValue)
                {
                    resultQuery = resultQuery
                        .Where(w => w.PlayerStatus != null && w.PlayerStatus.Status &&
                                    w.PlayerStatus.CopyrightTypeId == copyrightTypeId);
                }

                // The returned `Select` is deferred: the projection runs when the caller
                // enumerates it, and again on each enumeration. `GroupName` uses the group row's
                // name if there is one, else the player's own `Group` text, else the fixed
                // fallback, because `??` binds tighter than `?:`. Example for `DownloadProcessed`:
                // with `DownloadStatus` 1, `DownloadProcessed` 30 and `DownloadTotal` 120, it is
                // 30*100.0/120 = 25. With 2 of 3 it is 66.67, truncated to 66. Any other status,
                // or a total of 0, gives 0.
                return resultQuery
                    .ToArray()
                    .Select(p => new DbPlayerListInfo
                    {
                        Address = p.Player.Address,
                        ClientName = p.CurrentClient != null ? p.CurrentClient.Name : p.Player.Client,
                        CurrentClientId = p.CurrentClient != null ? p.CurrentClient.ClientID : default(Guid?),
                        GroupName = p.PlayerGroup != null ? p.PlayerGroup.Name : p.Player.Group ?? "Вся очередь",
                        Name = p.Player.Name,
                        PlayerId = p.Player.PlayerID,
                        LicenseActive = p.PlayerLicensing?.LicenseActive ?? false,
                        LicenseCreateDate = p.PlayerLicensing?.CreateDate.ToDateTime(DateTime.Now) ?? DateTime.MinValue,
                        LicenseExpireDate = p.PlayerLicensing?.ExpireDate.ToDateTime(DateTime.Now) ?? DateTime.MinValue,
                        LicenseName = p.PlayerLicensing?.LicenseName,
                        LicensingEmail = p.PlayerLicensing?.LicenseEmail,
                        IsOnline = p.PlayerStatus != null && p.PlayerStatus.Status,
                        Description = p.Player.Description,
                        DownloadProcessed =
                            (int) ((p.PlayerStatus?.DownloadStatus == 1 && p.PlayerStatus.DownloadTotal > 0
                                ? p.PlayerStatus.DownloadProcessed * 100.0 / p.PlayerStatus.DownloadTotal
                                : 0) ?? 0),
                        Settings = p.PlayerSetting != null ? p.PlayerSetting.Settings : null,
                        PlayerLists = playlists && playerHasPlaylist.Values.Any(w => w.PlayerID == p.Player.PlayerID)
                            ? (from g in playerHasPlaylist
                                where g.Value.PlayerID == p.Player.PlayerID
                                select new DbPlayerListInfo.DbPlayerList
                                {
                                    // The `lists[...]` indexer throws `KeyNotFoundException` if a
                                    // link points to a playlist id missing from the playlist
                                    // table. `IsCurrent` is true only for the link whose playlist
                                    // equals the player's current playlist. `Schedules` holds the
                                    // parent list ids for the link, or an empty array.
                                    PhpId = g.Value.PhpId,
                                    PlayListId = g.Value.PlaylistID,
                                    PlayListName = lists[g.Value.PlaylistID].Name,
                                    PlayListColor = lists[g.Value.PlaylistID].Color,
                                    PlayListModifiedDate = lists[g.Value.PlaylistID].LastModifiedDate,
                                    IsCurrent = currentPlaylists.ContainsKey(g.Value.PlayerID) &&
                                                currentPlaylists[g.Value.PlayerID].PlaylistId ==
                                                g.Value.PlaylistID,
                                    Schedules = parentLists.ContainsKey(g.Value.PhpId)
                                        ? (from v in parentLists[g.Value.PhpId]
                                            select v).ToArray()
                                        : new Guid[0],
                                    LoadFromReserv = lists[g.Value.PlaylistID].LoadFromReserv
                                }).ToArray()
                            : null,
                        Schedules =
                            schedulesGroups.ContainsKey(p.Player.PlayerID)
                                ? schedulesGroups[p.Player.PlayerID]
                                    .Select(w => new DbPlayerSchedules
                                    {
                                        ClientId = w.ClientID,
                                        Id = w.ScheduleID,
                                        Name = w.Name,
                                        Start = w.Start,
                                        End = w.End,
                                        Color = w.Color,
                                        All = w.ALL,
                                        Mon = w.Mon,
                                        Tue = w.Tue,
                                        Wed = w.Wed,
                                        Thu = w.Thu,
                                        Fri = w.Fri,
                                        Sat = w.Sat,
                                        Sun = w.Sun,
                                        Process = w.Process,
                                        PlSchedule = w.PlSchedID.HasValue &&
                                                     plSchedules.ContainsKey(p.Player.PlayerID) &&
                                                     plSchedules[p.Player.PlayerID].Contains(w.PlSchedID.Value)
                                    }).ToArray()
                                : new DbPlayerSchedules[0],
                        Licensing = !playerLicensingData.Any() ? null :
                            playerLicensingData.Where(x => x.PlayerID == p.Player.PlayerID).Select(x => new DbLicenseSettings
                            {
                                PlayerId = x.PlayerID,
                                Active = x.LicenseActive,
                                Create = x.CreateDate.ToDateTime(),
                                Expired = x.ExpireDate.ToDateTime(),
                                Name = x.LicenseName,
                                Email = x.LicenseEmail,
                                Key = x.LicenseKey
                            }).FirstOrDefault(),
                        Exclusions = exclusionsGroups.ContainsKey(p.Player.PlayerID)
                            ? exclusionsGroups[p.Player.PlayerID]
                                .Select(w => new DbPlayerExclusion
                                {
                                    Id = w,
                                    TagIds = exclusionGroupTagsGroups.ContainsKey(p.Player.PlayerID)
                                        ? exclusionGroupTagsGroups[p.Player.PlayerID]
                                            .ToArray()
                                        : new long[0]
                                }).ToArray()
                            : new DbPlayerExclusion[0]
                    });
            }
            else
            {
                var resultQuery = players.AsQueryable();

                // Дополняем фильтром типа права
                if (copyrightTypeId.HasValue)
                {
                    resultQuery = resultQuery
                        .Where(w => w.PlayerStatus != null && w.PlayerStatus.Status &&
                                    w.PlayerStatus.CopyrightTypeId == copyrightTypeId);
                }

                return resultQuery.ToArray()
                    .Select(w => new DbPlayerListInfo
                    {
                        Address = w.Player.Address,
                        ClientName = w.CurrentClient != null ? w.CurrentClient.Name : w.Player.Client,
                        GroupName = w.PlayerGroup != null ? w.PlayerGroup.Name : w.Player.Group ?? "Вся очередь",
                        Name = w.Player.Name,
                        PlayerId = w.Player.PlayerID
                    });
            }
        }

        /// <summary>
        ///     Получить список плееров с их графиком работы для конкретного пользователя
        /// </summary>
        /// <param name="userId">FK</param>
        /// <param name="copyrightTypeId">Id вида права</param>
        /// <param name="isActive">
        ///     Флаг активности плеера
        ///     (true - только активные плеера, false - только неактивные, null - все).
        /// </param>
        /// <param name="playlists">Включать ли листы</param>
        /// <param name="tagIds">массив ID тэгов, которые необходимо исключить из результата</param>
        public async Task<IEnumerable<DbPlayerListInfo>> GetPlayersByUserIdAsync(
            Guid userId,
            Guid? copyrightTypeId,
            bool isActive = true,
            bool playlists = false,
            long[] tagIds = null)
        {
            // This method has the same query shape as `GetPlayersAsync`, but access comes from
            // per-user permissions instead of `IUserInfo`. Online status is always required, and
            // there is no offline option.
            var player = _context.players;
            var playerGroup = _context.playergroups;
            var currentClient = _context.currentclientsforplayers;

            var playerExclusion = _context.PlayerExclusion;
            var playerExclusionMap = _context.PlayerExclusionMap;

            var playerSchedules = _context.playerschedules;
            var playerStatuses = _context.playerstatus;
            var playerLicenses = _context.playerlicenses;
            var playerSettings = _context.playersettings;

            // This is the same placeholder as in `GetPlayersAsync`. It is replaced by the map rows
            // for the excluded tags when `tagIds` is non-empty.
            var exclusions = playerExclusion.Select(w => default(PlayerExclusionMap));

            if (tagIds != null && tagIds.Any())
            {
                exclusions =
                    (from s in playerExclusion
                     where tagIds.Contains(s.TagsId)
                     join v in playerExclusionMap on s.Id equals v.PlayerExclusionId
                     select v);
            }

            // Плееры, на которые у пользователя есть права
            var permitted = _context.security_user_permissions.Where(x => x.UserId == userId && x.Permission > 0).Select(x => x.ObjectId);

            // Формируем выборку к контексту без применения типа права
            var query =
                from p in player
                join pgg in playerGroup on p.Group equals pgg.GroupId into ppgg
                from pg in ppgg.DefaultIfEmpty()
                join c in currentClient on p.PlayerID equals c.PlayerID into pc
                join s in playerSettings on p.PlayerID equals s.playerid into ps
                from pcc in pc.DefaultIfEmpty()
                from pss in ps.DefaultIfEmpty()
                join l in playerLicenses on p.LicenseKey equals l.LicenseKey into pl
                from pll in pl.DefaultIfEmpty()
                join ph in playerStatuses on p.PlayerID equals ph.PlayerID into cph
                from prr in cph.DefaultIfEmpty()
                join e in exclusions on p.PlayerID equals e.PlayerId into pex
                from exx in pex.DefaultIfEmpty()
                where exx == null && p.LicenseKey != null && (prr != null && prr.Status) &&
                      pll.LicenseActive == isActive

                let propGroup =
                    (from s in _context.playerproperties
                     join v in _context.lookup_properties on s.PROPERTY_ID equals v.PropertyID
                     where permitted.Contains(s.PLAYER_ID) && (v.PropertyTitle == @"Group" || v.PropertyTitle == @"Client")
                     select new { s.PropertyValue, v.PropertyTitle })



                where permitted.Contains(p.PlayerID)
                 ||
                       propGroup.Any(x => x.PropertyTitle == "Group" && x.PropertyValue == p.Group)
                 ||
                       propGroup.Any(x => x.PropertyTitle == "Client" && x.PropertyValue == p.Client)

                select new
                {
                    Player = p,
                    Exclusion = exx,
                    PlayerGroup = pg,
                    CurrentClient = pcc,
                    PlayerLicensing = pll,
                    PlayerStatus = prr,
                    PlayerSetting = pss
                };

            // Выполняем запрос к контексту
            var players = await query.ToArrayAsync();

            // Every follow-up query below is limited to these player ids.
            var playerIds = players.Select(w => w.Player.PlayerID).ToArray();
            // "Выгрузка расписаний всех плееров разом"
            var schedules = !playlists ? null : await playerSchedules
                .Where(w => playerIds.Contains(w.PlayerID))
                .ToArrayAsync();

            // Выгрузка лицензионных данных и кодов для плеера
            var playerLicensingData = !playlists ? null : await playerLicenses
                .Where(w => playerIds.Contains(w.PlayerID))
                .ToArrayAsync();

            // Группируем расписания плеера по идентификаторам плееров
            var schedulesGroups = schedules?.GroupBy(w => w.PlayerID)
                .ToDictionary(w => w.Key, w => w.Select(s => s));

            // Группируем связанные расписания плеера по идентификаторам плееров
            var plSchedules = schedules?.Where(w => w.PlSchedID != null)
                .Select(w => new { w.PlayerID, PlsID = w.PlSchedID })
                .GroupBy(w => w.PlayerID, (k, g) => new { PlayerId = k, Ids = g.Select(x => x.PlsID) })
                .ToDictionary(w => w.PlayerId, w => w.Ids.Cast<Guid>().ToArray());

            // Получаем связи плеера с их листами
            var playerHasPlaylist = await _context.playerhasplaylist
                .Where(w => playerIds.Contains(w.PlayerID))
                .ToDictionaryAsync(w => w.PhpId);

            // This is keyed by player id, so it throws if a selected player has two
            // current-playlist rows.
            var currentPlaylists = await _context.playercurrentplaylist
                .Where(w => playerIds.Contains(w.PlayerID))
                .ToDictionaryAsync(w => w.PlayerID, w => w);

            // This stays null when `playlists` is false. It is read only inside the `playlists`
            // branch of the projection.
            IDictionary<Guid, Guid[]> parentLists = null;

            // Parent lists are loaded only when playlists are requested. Schedules and license
            // data above follow the same flag.
            if (playlists)
            {
                var phpIds = playerHasPlaylist.Select(w => w.Value.PhpId).ToArray();

                // Выгружаем связанные листы
                var playerParentLists = await _context.playerparentlist
                    .Where(w => phpIds.Contains(w.PhpId))
                    .ToArrayAsync();

                // Группируем листы по идентификаторам подключений
                parentLists = playerParentLists
                    .GroupBy(w => w.PhpId)
                    .ToDictionary(w => w.Key, w => w.Select(x => x.ParentListId).ToArray());
            }

            // Playlist rows are loaded regardless of `playlists`. Unlike `GetPlayersAsync`, this
            // projection has no `LoadFromReserv`, so that field is not set on the lists returned
            // here.
            var playlistIds = playerHasPlaylist.Select(w => w.Value.PlaylistID).ToArray();

            // Выгружаем каждый лист плеера
            var lists= await _context.playerplaylists
                .Where(w => playlistIds.Contains(w.PlaylistID))
                .Select(w => new
                {
                    w.PlaylistID,
                    w.Name,
                    w.Color,
                    LastModifiedDate = w.LastModifiedDate == null ? DateTime.MinValue : w.LastModifiedDate.Value
                })
                .ToDictionaryAsync(w => w.PlaylistID, w => w);

            // Filtering from here on runs in memory over the loaded array.
            var resultQuery = players.AsQueryable();

            // Дополняем фильтром типа права
            if (copyrightTypeId.HasValue)
            {
                resultQuery = resultQuery
                    .Where(w => w.PlayerStatus != null
                        && w.PlayerStatus.Status
                        && w.PlayerStatus.CopyrightTypeId == copyrightTypeId);
            }

            // The projection is deferred and runs on enumeration. Access works at two levels. In
            // the query above, a player is kept if the user has a positive permission on it, or if
            // its `Group` or `Client` value equals the "Group" or "Client" property of any
            // permitted player. `Licensing` example: when `playlists` is false,
            // `playerLicensingData` is null, `!null ?? false` is false, and the null-conditional
            // chain yields null. When the data is loaded but empty, `!false` is true, giving null.
            // Otherwise it is the first license row for the player, or null. `Exclusions` is
            // always empty here.
            return resultQuery
                .ToArray()
                .Select(p => new DbPlayerListInfo
                {
                    Address = p.Player.Address,
                    ClientName = p.CurrentClient != null ? p.CurrentClient.Name : p.Player.Client,
                    CurrentClientId = p.CurrentClient != null ? p.CurrentClient.ClientID : (Guid?) null,
                    GroupName = p.PlayerGroup != null ? p.PlayerGroup.Name : p.Player.Group ?? "Вся очередь",
                    Name = p.Player.Name,
                    PlayerId = p.Player.PlayerID,
                    LicenseActive = p.PlayerLicensing != null ? p.PlayerLicensing.LicenseActive : false,
                    LicenseCreateDate = p.PlayerLicensing?.CreateDate.ToDateTime(DateTime.Now) ?? DateTime.MinValue,
                    LicenseExpireDate = p.PlayerLicensing?.ExpireDate.ToDateTime(DateTime.Now) ?? DateTime.MinValue,
                    LicenseName = p.PlayerLicensing?.LicenseName,
                    LicensingEmail = p.PlayerLicensing?.LicenseEmail,
                    IsOnline = p.PlayerStatus != null && p.PlayerStatus.Status,
                    Description = p.Player.Description,
                    DownloadProcessed = (int?) ((p.PlayerStatus != null && p.PlayerStatus.DownloadStatus == 1 &&
                            p.PlayerStatus.DownloadTotal > 0) ?
                            p.PlayerStatus.DownloadProcessed * 100.0 /
                            p.PlayerStatus.DownloadTotal : 0) ?? 0,
                    Settings = p.PlayerSetting != null ? p.PlayerSetting.Settings : null,
                    PlayerLists = (playlists) ? (playerHasPlaylist.Values.Any(w => w.PlayerID == p.Player.PlayerID) ?
                        (from g in playerHasPlaylist
                         where g.Value.PlayerID == p.Player.PlayerID
                         select new DbPlayerListInfo.DbPlayerList
                         {
                             // The `lists[...]` indexer throws if a link refers to a playlist row
                             // that does not exist. `parentLists` is not null here because this
                             // branch runs only when `playlists` is true. A player without links
                             // gets null `PlayerLists`, not an empty array.
                             PhpId = g.Value.PhpId,
                             PlayListId = g.Value.PlaylistID,
                             PlayListName = lists[g.Value.PlaylistID].Name,
                             PlayListColor = lists[g.Value.PlaylistID].Color,
                             PlayListModifiedDate = lists[g.Value.PlaylistID].LastModifiedDate,
                             IsCurrent = currentPlaylists.ContainsKey(g.Value.PlayerID) &&
                                         currentPlaylists[g.Value.PlayerID].PlaylistId == g.Value.PlaylistID,
                             Schedules = parentLists.ContainsKey(g.Value.PhpId)
                                 ? (from v in parentLists[g.Value.PhpId]
                                 select v).ToArray()
                                 : new Guid[0]
                         }).ToArray() : null) : null,
                    Schedules = (playlists) ? (schedulesGroups.ContainsKey(p.Player.PlayerID) ? schedulesGroups[p.Player.PlayerID].Select(w => new DbPlayerSchedules
                    {
                        ClientId = w.ClientID,
                        Id = w.ScheduleID,
                        Name = w.Name,
                        Start = w.Start,
                        End = w.End,
                        Color = w.Color,

                        All = w.ALL,
                        Mon = w.Mon,
                        Tue = w.Tue,
                        Wed = w.Wed,
                        Thu = w.Thu,
                        Fri = w.Fri,
                        Sat = w.Sat,
                        Sun = w.Sun,

                        Process = w.Process,
                        PlSchedule = w.PlSchedID.HasValue && plSchedules.ContainsKey(p.Player.PlayerID) && plSchedules[p.Player.PlayerID].Contains(w.PlSchedID.Value)
                    }) : Enumerable.Empty<DbPlayerSchedules>()) : null,
                    Licensing = !playerLicensingData?.Any() ?? false ? null :
                        playerLicensingData?.Where(x => x.PlayerID == p.Player.PlayerID).Select(x => new DbLicenseSettings
                        {
                            PlayerId = x.PlayerID,
                            Active = x.LicenseActive,
                            Create = x.CreateDate.ToDateTime(),
                            Expired = x.ExpireDate.ToDateTime(),
                            Name = x.LicenseName,
                            Email = x.LicenseEmail,
                            Key = x.LicenseKey
                        }).FirstOrDefault(),
                    Exclusions = Enumerable.Empty<DbPlayerExclusion>()
                });
        }
        /// <summary>
        /// Настройки видимости показа на плеере
        /// </summary>
        /// <param name="clientId">ID клиента</param>
        /// <param name="playerId">ID плеера</param>
        /// <returns></returns>
        public async Task<DbPlayerSettings> GetPlayerSettingsAsync(Guid clientId, Guid playerId)
        {
            // Settings are found by player id alone. If several rows exist for the player, the
            // first returned is used.
            var playerSettings = await _context.playersettings
                .FirstOrDefaultAsync(w => w.playerid == playerId);

            // A missing row or a null settings text yields a new default object, never null.
            if (playerSettings?.Settings == null)
            {
                return new DbPlayerSettings();
            }

            // `TryDeserializeObject` returns a wrapper, and its `Value` is null-checked below. A
            // clone of the parsed object is returned, and a new default object replaces a null
            // result.
            var settings = playerSettings.Settings.TryDeserializeObject<DbPlayerSettings>().Value;
            return settings?.Clone() as DbPlayerSettings ?? new DbPlayerSettings();
        }
        /// <summary>
        /// Расширеные настройки видимости показа на плеере
        /// </summary>
        /// <param name="clientId">ID клиента</param>
        /// <param name="playerId">ID плеера</param>
        /// <returns></returns>
        public async Task<DbPlayerSettingsExt> GetPlayerSettingsExtAsync(Guid clientId, Guid playerId)
        {
            // The settings row is located the same way as in `GetPlayerSettingsAsync`.
            var playerSettings = await _context.playersettings
                .FirstOrDefaultAsync(w => w.playerid == playerId);

            // A missing row or null text yields an empty extended object, so `Shedule` and
            // `ApiReports` keep whatever the type's constructor gives them.
            if (playerSettings?.Settings == null)
            {
                return new DbPlayerSettingsExt();
            }

            // The stored text is parsed as `DbPlayerSettings`, not as the extended type, and a
            // null result falls back to defaults.
            var settings = playerSettings.Settings.TryDeserializeObject<DbPlayerSettings>().Value;
            settings = settings?.Clone() as DbPlayerSettings ?? new DbPlayerSettings();

            // `Shedule` carries the whole parsed settings object. `ApiReports` is copied out of
            // it, and a new empty report object stands in when it is null.
            return new DbPlayerSettingsExt
            {
                Shedule = settings,
                ApiReports = settings.ApiReports == null ? new DbPlayerApiReports() : settings.ApiReports
            };
        }


        /// <summary>
        /// Получить состояние сервиса попов и плееров
        /// </summary>
        /// <returns></returns>
        public async Task<PlayerStatusInfoModel> GetPlayersServiceStatusAsync()
        {
            // The total is the sum of three separate counts, each issued as its own database query
            // in turn.
            var currentWorkTasksCount = 0;

            // The enum values are converted to `int` constants because the status columns compare
            // as integers in the queries.
            const int taskStatus = (int) TaskStatusEnum.TaskInWork;
            const int downloadStatus = (int) FileDownloaderStatus.Downloading;
            const int uploadStatus = (int)FileDownloaderStatus.Started;

            // Tasks are counted only when `statusid` equals the in-work value.
            var currentTasksCount = await _context.playertasks
                .CountAsync(w => w.statusid == taskStatus);

            // A file counts once if any of its three status columns shows downloading.
            var currentDownloadFilesCount = await _context.playerfiles
                .CountAsync(w => w.LocalStatus == downloadStatus
                                 || w.ClientStatus == downloadStatus
                                 || w.ServerStatus == downloadStatus);

            // A file whose columns show both downloading and started is counted here and in the
            // download count.
            var currentUploadFilesCount = await _context.playerfiles
                .CountAsync(w => w.LocalStatus == uploadStatus
                                 || w.ClientStatus == uploadStatus
                                 || w.ServerStatus == uploadStatus);

            // Example: 2 tasks in work, 3 downloading files and 1 started file give
            // `CurrentWorkTasksCount` = 6.
            currentWorkTasksCount += currentTasksCount;
            currentWorkTasksCount += currentDownloadFilesCount;
            currentWorkTasksCount += currentUploadFilesCount;

            return new PlayerStatusInfoModel
            {
                CurrentWorkTasksCount = currentWorkTasksCount
            };
        }

        /// <summary>
        /// Получить состояние плеера
        /// </summary>
        /// <param name="playerId">ID плеера</param>
        /// <returns></returns>
        public async Task<DbPlayerDownloadStatus> GetPlayerStatusAsync(Guid playerId)
        {
            // This takes the first status row for the player, if any.
            var status = await _context.playerstatus.FirstOrDefaultAsync(x => x.PlayerID == playerId);

            // Stays null when the player has no status row.
            DbPlayerDownloadStatus result = null;

            // Missing nullable counters become 0 through `GetValueOrDefault`.
            if (status != null)
            {
                result = new DbPlayerDownloadStatus
                {
                    DownloadStatus = status.DownloadStatus.GetValueOrDefault(),
                    DownloadProcessed = status.DownloadProcessed.GetValueOrDefault(),
                    DownloadTotal = status.DownloadTotal.GetValueOrDefault()
                };
            }

            // The result is null or a status with all three values filled.
            return result;
        }

        /// <summary>
        ///     Получить список плееров, которые используют настройки клиента.
        /// </summary>
        /// <param name="settingsId">ID адреса настроек плеера</param>
        /// <returns></returns>
        public Task<Guid[]> GetPlayersUsingPcSettingsBySettingsIdAsync(long settingsId)
        {
            // This is an inner join from a settings row to its player map rows, so an id with no
            // settings row or no mapped players yields an empty array.
            var query = from s in _context.PcBackofficeSettings
                        join ps in _context.PcBackofficeSettingsPlayersMap
                            on s.Id equals ps.PcSettingsId
                        where s.Id == settingsId
                        select ps.PlayerId;

            // The task is returned without awaiting; the query runs when the caller awaits it.
            return query.ToArrayAsync();
        }

        /// <summary>
        /// Finds the back-office settings linked to a player through the map table. The result is
        /// the first linked settings row, or null when the player has no link.
        /// </summary>
        public Task<PcBackofficeSettings> GetPlayerPcSettingsAsync(Guid playerId)
        {
            // The join goes from map rows to settings rows on `PcSettingsId`, so a map row
            // pointing to a missing settings row gives no result.
            var query = from ps in _context.PcBackofficeSettingsPlayersMap
                        join s in _context.PcBackofficeSettings
                            on ps.PcSettingsId equals s.Id
                        where ps.PlayerId == playerId
                        select s;

            return query.FirstOrDefaultAsync();
        }

        /// <summary>
        /// Builds diagnostics for one player from its player row and optional status row. The query
        /// runs synchronously, and the method returns null when no player has this id.
        /// </summary>
        public PlayerDiagnosticsInfo GetPlayerDiagnosticsInfo(Guid playerId)
        {
            // The status is left-joined, so a player without a status row is still returned.
            var query = from p in _context.players
                        join s in _context.playerstatus on p.PlayerID equals s.PlayerID into ps
                        from s in ps.DefaultIfEmpty()
                        where p.PlayerID == playerId
                        select new PlayerDiagnosticsInfo
                        {
                            // Without a status row, `IsOnline` is false, and `ErrorCount` becomes
                            // 0 because the null count falls through `?? 0`.
                            PlayerId = p.PlayerID,
                            Name = p.Name,
                            ApiVersion = p.APIVersion,
                            LastSeen = p.LastSeen,
                            IsOnline = s != null && s.Status,
                            ErrorCount = s.ErrorCount ?? 0
                        };

            // The first matching row is used. The player id is expected to select at most one.
            return query.FirstOrDefault();
        }

        /// <summary>
        /// Статистика посещений плеера
        /// </summary>
        /// <param name="playerId">ID плеера</param>
        /// <returns></returns>
        public async Task<DbVisitorStatistics[]> GetPlayerVisitorStatisticsAsync(Guid playerId)
        {
            // `SingleOrDefaultAsync` throws if more than one player has this id, and returns null
            // if none does.
            var player = await _context.players.SingleOrDefaultAsync(p => p.PlayerID == playerId);

            // Null is returned for an unknown player. Otherwise the player's `VisitorStatistics`
            // collection is copied into an array.
            return player?.VisitorStatistics.ToArray();
        }

        #endregion
    }
}
