/*
 * Manages player records through the Entity Framework context: it registers new players, finds
 * them by id, license key or license PIN, checks whether a user may reach a player, and lists
 * license bindings. Registration adds the player row together with default remote-control
 * settings, default zone layouts and a limits row, and AddPlayerAsync saves them all in one
 * transaction. Multiscreen defaults are copied from the client's player-less settings row into one
 * row per zone for a player. Playlist regeneration goes through raw MySQL, and the other methods
 * work on the shared `_context` field.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Transactions;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.Players;
using Microsoft.Extensions.Logging;
using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.Dto.Dal.Music.Playlists;
using MySql.Data.MySqlClient;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    /// <summary>
    /// Репозиторий данных, соержащий методы для работы с плеерами
    /// </summary>
    public partial class PlayersRepository : BaseRepository<player>, IPlayersRepository
    {
        private const string DEFAULT_RELEASE_TYPE = "RELEASE";
        /// <summary>
        /// Volume handed to the default zone layouts of every newly added player.
        /// </summary>
        private const int DEFAULT_VOLUME = 100;
        private const int DefaultReportPlayerOfflineTimeoutMinutes = 2880; // 48 hours
        private const int DEFAULT_SCREEN_ORIENTATION_ID = 1;
        private const int MAXIMUM_DIFFERENT_PLAYLISTS_FOR_PLAYER = 6;

        private readonly AppContext _context;
        private readonly IPointTreeRepository _pointTreeRepository;
        private readonly IUpdatesRepository _updatesRepository;
        private readonly IUserRepository _userRepository;

        /// <summary>
        /// Конструктор
        /// </summary>
        public PlayersRepository(IUnitOfWork unitOfWork, IPointTreeRepository pointTreeRepository, IUserRepository userRepository, IUpdatesRepository updatesRepository)
            : base(unitOfWork)
        {
            // Every method works through this field, so the unit of work must be the EF
            // AppContext; the `as` cast leaves the field null for any other type.
            _context = unitOfWork as AppContext;
            _pointTreeRepository = pointTreeRepository;
            _userRepository = userRepository;
            _updatesRepository = updatesRepository;
        }

        /// <summary>
        /// Добавление плеера
        /// </summary>
        public void AddPlayer(player player)
        {
            // Only stages the player and its defaults in the context. Nothing is saved here, so
            // the caller must call SaveChanges for the rows to reach the database.
            _context.players.Add(player);
            AddDefaultRemoteCtrlSettings(player.PlayerID);
            AddDefaultZoneLayoutsForPlayer(player.PlayerID, DEFAULT_VOLUME);
            _context.ChangeTracker.HasChanges();
        }
        
        /// <summary>
        /// Добавляем новый плеер в БД
        /// </summary>
        /// <param name="playerId">Id плеера</param>
        /// <param name="hardwareId">Id плеера из токена</param>
        /// <param name="macAddress">MAC-адрес</param>
        /// <param name="version">Версия API</param>
        public async Task<player> AddPlayerAsync(Guid playerId, string hardwareId, string macAddress, string version)
        {
            player playerInsertionResult;
            // Async flow is enabled so that the ambient transaction follows the method across the
            // await. If SaveChangesAsync throws, the scope is disposed without Complete and the
            // inserts are rolled back.
            using (var transaction = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled))
            {
                var now = DateTime.Now;
                var newPlayer = new player
                {
                    PlayerID = playerId,
                    Name = macAddress,
                    State = true,
                    HardwareID = hardwareId,
                     // Тут именно API version, без платформы
                    APIVersion = version,
                    MAC = macAddress,
                    FaceID = Guid.NewGuid(),
                    Registered = now,
                    LastSeen = now,
                    CopyrightType = new Guid("79f40a17-d77e-4859-a8ce-0bfe50d9715f")
                };

                // DbSet.Add returns the same entity it was given, so the result is the tracked
                // player that gets saved below.
                playerInsertionResult = _context.players.Add(newPlayer);
                AddDefaultRemoteCtrlSettings(playerId);
                AddDefaultZoneLayoutsForPlayer(playerId, DEFAULT_VOLUME);
                _context.playerlimits.Add(new playerlimit { PlayerID = playerId, LimitsEnabled = 0 });

                await _context.SaveChangesAsync();
                // Complete runs only after the save succeeds, which commits the player, its
                // defaults and the limits row together.
                transaction.Complete();
            }

            return playerInsertionResult;
        }

        /// <summary>
        /// Добавление лицензии для плеера
        /// </summary>
        /// <param name="playerLicense">Привязка лицензии к плееру</param>
        public void AddPlayerLicense(playerlicense playerLicense)
        {
            _context.playerlicenses.Add(playerLicense);
        }

        /// <summary>
        /// Проверка, может ли пользователь обращаться к плееру или нет
        /// </summary>
        /// <param name="user">Пользователь</param>
        /// <param name="playerId">Id плеера</param>
        public async Task<bool> CanAccessAsync(IUser user, Guid playerId)
        {
            // Superusers pass without a database read. Any other user passes only when the player
            // exists and belongs to the user's client.
            if (user.IsInRole(UserRoleConstants.SuperUser)) return true;
            // FindAsync checks entities already tracked by the context before querying the
            // database.
            var player = await _context.players.FindAsync(playerId);
            return player != null && player.ClientID == user.ClientId;
        }

        /// <summary>
        /// Смена корневой точки дерева для плеера
        /// </summary>
        /// <param name="playerId">Id плеера</param>
        /// <param name="newParentId">Id новой корневой точки</param>
        public async Task ChangePlayerRootAsync(Guid playerId, Guid newParentId)
        {
            var player = await _context.players.FirstOrDefaultAsync(n => n.PlayerID == playerId);
            // An unknown player id is ignored without an error.
            if (player != null)
            {
                player.PointsTreeID = newParentId;
                // SaveChangesAsync writes every pending change in the shared context, not just the
                // new root.
                await _context.SaveChangesAsync();
            }
        }

        public async Task CreateDefaultMultiscreenSettingsForPlayerAsync(Guid clientId, Guid playerId)
        {
            // The client-wide template is the client's settings row whose player_id is null.
            // Without such a row, no per-player settings are created.
            var settings = await _context.fm_screen_settings
                .Where(ss => ss.client_id == clientId)
                .Where(ss => ss.player_id == (Guid?) null)
                .FirstOrDefaultAsync();
            if (settings == null) return;
            // The loop creates one row per ZoneCode value, each holding a copy of the template's
            // data. For example, if the enum has zones A and B and the player already has a row
            // for A, only B is added. A single save at the end writes all of them.
            foreach (var zoneCode in Enum.GetValues(typeof(ZoneCode)))
                await CreateDefaultMultiscreenSettingsForZoneAsync(settings, clientId, playerId, (ZoneCode) zoneCode);
            await _context.SaveChangesAsync();
        }

        private async Task CreateDefaultMultiscreenSettingsForZoneAsync(fm_screen_settings settings, Guid clientId, Guid playerId, ZoneCode zoneCode)
        {
            var zone = (int) zoneCode;
            // The existence check reads the database, not pending Adds. The cast to int is needed
            // because zone_code is stored as an int.
            if (await _context.fm_screen_settings.AnyAsync(ss => ss.player_id == playerId && ss.zone_code == zone)) return;
            _context.fm_screen_settings.Add(new fm_screen_settings { client_id = clientId, player_id = playerId, zone_code = zone, data = settings.data });
        }

        /// <summary>
        /// Поиск плеера по идентификатору
        /// </summary>
        /// <param name="playerId">Id плеера</param>
        public Task<player> FindPlayerByIdAsync(Guid playerId)
        {
            // The method is not async, so an empty id throws at the call itself rather than inside
            // a returned task.
            if (playerId == Guid.Empty) throw new ArgumentException("Не задан идентфикатор плеера", nameof(playerId));
            return FindAsync(playerId);
        }

        /// <summary>
        /// Поиск плеера по лицезии
        /// </summary>
        /// <param name="license">Ключ лицензии</param>
        public async Task<player> FindPlayerByLicenseAsync(Guid? license)
        {
            if (license == null || license == Guid.Empty) throw new ArgumentException("Не задан ключ лицензии плеера", nameof(license));
            // Projecting to Guid makes FirstOrDefault return Guid.Empty when no binding exists,
            // and that value is treated as "not found".
            var playerId = await _context.playerlicenses.Where(pl => pl.LicenseKey == license).Select(pl => pl.PlayerID).FirstOrDefaultAsync();
            return playerId == Guid.Empty ? null : await _context.players.FirstOrDefaultAsync(p => p.PlayerID == playerId);
        }

        /// <summary>
        /// Поиск плеера по пин-коду лицензии
        /// </summary>
        public async Task<player> FindPlayerByLicensePinAsync(int? licensePin)
        {
            // Only positive PINs are accepted; null, zero or negative values throw.
            if (licensePin == null || licensePin <= 0) throw new ArgumentException("Не задан ключ лицензии плеера", nameof(licensePin));
            var licenseId = await _context.license_pin
                    .Where(lp => lp.Pin == licensePin.Value)
                    .Select(x => x.LicenseKey)
                    .FirstOrDefaultAsync();
            // The lookup chain is PIN to license key to player id to player. Each Guid.Empty along
            // the chain short-circuits to a null result, and this middle step runs synchronously.
            var playerId = licenseId == Guid.Empty ? Guid.Empty : _context.playerlicenses.Where(pl => pl.LicenseKey == licenseId).Select(pl => pl.PlayerID).FirstOrDefault();
            return playerId == Guid.Empty ? null : await _context.players.FirstOrDefaultAsync(p => p.PlayerID == playerId);
        }

        /// <summary>
        /// Перегенерация плейлиста
        /// </summary> 
        /// <param name="playerId">Id плеера</param>
        public async Task GeneratePlaylistAsync(Guid playerId)
        {
            // Прямой SQL-запрос, т.к. в EF нет поддержки ON DUPLICATE KEY
            const string sql = "INSERT INTO playlisttask (PlaylistTaskID, PlayerID) " +
                               "VALUES (@ptid, @pid) " +
                               "ON DUPLICATE KEY UPDATE " +
                               "PlayerID=@pid, Time=NOW(), Error=0";

            // The parameters are bound by name to @pid and @ptid, so their order in the call does
            // not matter.
            var pid = new MySqlParameter("pid", playerId);
            // Each call proposes a fresh task id. When the insert collides with an existing key,
            // the existing row is updated instead: its time is reset to now and Error is cleared,
            // so repeated calls refresh the task rather than fail.
            var ptid = new MySqlParameter("ptid", Guid.NewGuid());
            await _context.Database.ExecuteSqlCommandAsync(sql, pid, ptid);
        }

        /// <summary>
        /// Получение кол-ва плееров клиента
        /// </summary>
        /// <param name="userId">Id пользователя</param>
        /// <param name="isActive">Признак, что плеер активен</param>
        public async Task<int> GetClientPlayersCountAsync(Guid userId, bool isActive)
        {
            // Counts only players whose State equals isActive. The userId argument is compared
            // against ClientID.
            return await _context.players.CountAsync(x => x.ClientID == userId && x.State == isActive);
        }

        /// <summary>
        /// Получение первого плеера с заполненной корневой точкой дерева
        /// </summary>
        /// <param name="clientId">Id пользователя</param>
        public player GetFirstPlayerWithPointsTree(Guid clientId)
        {
            // Both an empty and a null tree root are skipped. No ordering is applied, so the
            // database decides which matching player comes first.
            return _context.players.Where(x => x.ClientID == clientId).FirstOrDefault(f => f.PointsTreeID != Guid.Empty && f.PointsTreeID != null);
        }

        /// <summary>
        /// Получение списка лицензий пользователя
        /// </summary>
        /// <param name="user">Пользователь</param>
        public async Task<IQueryable<License>> GetLicensesAsync(IUser user)
        {
            // Only bindings whose key exists in licenses and whose player belongs to the user's
            // client are kept. Building the List runs the query at once and synchronously, so
            // nothing is awaited and the returned queryable operates in memory.
            var licenses = new List<License>(_context.playerlicenses
                    .Join(_context.licenses, pl => pl.LicenseKey, l => l.LicenseKey, (pl, l) => new { LicenseId = l.LicenseKey, PlayerId = pl.PlayerID })
                    .Join(_context.players, pl => pl.PlayerId, p => p.PlayerID, (pl, p) => new { LicenseId = pl.LicenseId, PlayerId = p.PlayerID, ClientId = p.ClientID })
                    .Where(p => p.ClientId == user.ClientId)
                    .Select(p => new License { LicenseId = p.LicenseId, PlayerId = p.PlayerId }));
            return licenses.AsQueryable();
        }

        public IQueryable<License> GetLicenses(Guid[] playerIds)
        {
            // This query is deferred and runs when enumerated, so the context must still be alive
            // then. Contains becomes an IN filter, an empty array yields no rows, and no client
            // check is applied.
            return _context.playerlicenses
                .Join(_context.licenses, pl => pl.LicenseKey, l => l.LicenseKey, (pl, l) => new { LicenseId = l.LicenseKey, PlayerId = pl.PlayerID })
                .Where(p => playerIds.Contains(p.PlayerId))
                .Select(p => new License { LicenseId = p.LicenseId, PlayerId = p.PlayerId });
        }

        public IEnumerable<DbRmpPlaylistWithSchedule> GetRmpPlaylistsWithSchedulesByPlayerId(IUser user, Guid playerId,
            int count)
        {
            var player = _context.players.FirstOrDefault(p => p.PlayerID == playerId);
            // Because && binds tighter than ||, the result is empty when the player is missing, or
            // when it belongs to another client and the user is not a superuser. Even a superuser
            // gets nothing for an unknown player.
            if (player == null || player.ClientID != user.ClientId &&
                !user.IsInRole(UserRoleConstants.SuperUser))
                return Enumerable.Empty<DbRmpPlaylistWithSchedule>();
            // Once access is granted, the work is delegated to the overload that takes only the
            // player id.
            return GetRmpPlaylistsWithSchedulesByPlayerId(playerId);
        }
    }
}
