/*
 * Stores and reads player play-log rows through the application's EF context, which is cast from
 * the same unit of work handed to the base repository. Writes go one row at a time as raw MySQL
 * statements inside a single ambient transaction. Every read filters by player and an inclusive
 * Played range. Results come back as a left join to bundles, a flat projection, a count that skips
 * reel bundles, or the latest Played value.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Transactions;
using TelleRo.Cms.Core.Extensions;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.PlayLogs;
using Microsoft.Extensions.Logging;
using MySql.Data.MySqlClient;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class PlayLogRepository : BaseRepository<coreplaylog>, IPlayLogRepository
    {
        private readonly AppContext _context;
        private readonly ILogger<PlayLogRepository> _logger;

        public PlayLogRepository(IUnitOfWork unitOfWork, ILogger<PlayLogRepository> logger) : base(unitOfWork)
        {
            // The cast throws InvalidCastException when the unit of work is not an AppContext, so
            // this repository only works with that context type.
            _context = (AppContext) unitOfWork;
            _logger = logger;
        }

        public async Task AddItemsAsync(IEnumerable<coreplaylog> items)
        {
            // Enabled async flow lets the ambient transaction follow each await below. The inserts
            // commit together only once Complete is reached, and an exception before that rolls
            // all of them back when the scope is disposed.
            using (var transaction = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled))
            {
                foreach (var item in items)
                {
                    // INSERT IGNORE makes MySQL skip a row that would break a unique key instead
                    // of failing the whole batch.
                    await _context.Database.
                        ExecuteSqlCommandAsync("INSERT IGNORE INTO coreplaylog (PlayerID, BundleID, URN, Played)" +
                                               " VALUES (@playerID, @bundleId, @urn, @played);",
                            new MySqlParameter("playerId", item.PlayerID),
                            new MySqlParameter("bundleId", item.BundleID),
                            new MySqlParameter("urn", item.URN),
                            new MySqlParameter("played", item.Played));
                }
                
                transaction.Complete();
            }
        }

        public IQueryable<PlayLogJoin> GetBundlePlayLogByUser(Guid[] playerIds, long dateFrom, long dateTo)
        {
            // The group join followed by DefaultIfEmpty forms a left join. A log whose BundleID
            // has no bundle row is still returned, with bundle set to null. An empty playerIds
            // array matches no rows.
            return from log in this._context.coreplaylogs
                join subLog in this._context.bundles on log.BundleID equals subLog.BundleID into jBundle
                where playerIds.Contains(log.PlayerID) && log.Played >= dateFrom && log.Played <= dateTo
                from subLog in jBundle.DefaultIfEmpty()
                select new PlayLogJoin
                {
                    bundle = subLog,
                    coreplaylog = log,
                };
        }

        public System.DateTime? GetMaxLogDate(System.Guid playerId)
        {
            // DefaultIfEmpty(0) gives Max a value for a player with no logs. For example, no rows
            // yields 0, which the next line turns into null.
            var result = this._context.coreplaylogs.Where(x => x.PlayerID == playerId).Select(x => x.Played).DefaultIfEmpty(0).Max().GetValueOrDefault();
            return result <= 0 ? null : result.ToDateTime();
        }

        public IQueryable<PlayLogJoin> GetPlayLog(System.Guid playerId, long dateFrom, long dateTo)
        {
            return from log in this._context.coreplaylogs
                join subLog in this._context.bundles on log.BundleID equals subLog.BundleID into jBundle
                where log.PlayerID == playerId && log.Played >= dateFrom && log.Played <= dateTo
                from subLog in jBundle.DefaultIfEmpty()
                select new PlayLogJoin
                {
                    bundle = subLog,
                    coreplaylog = log,
                };
        }

        /// <summary>
        /// Unlike GetPlayLog, this projects to a flat PlayLog without the bundle join. The query
        /// stays deferred until the caller enumerates it.
        /// </summary>
        public IEnumerable<PlayLog> GetPlayLogList(Guid playerId, long dateFrom, long dateTo)
        {
            return _context.coreplaylogs
                .Where(log => log.PlayerID == playerId && log.Played >= dateFrom && log.Played <= dateTo)
                .Select(log => new PlayLog
                {
                    BundleId = log.BundleID,
                    Played = log.Played.Value,
                    PlayerId = log.PlayerID,
                    Urn = log.URN
                });
        }

        public int PlayLogCount(System.Guid playerId, long dateFrom, long dateTo)
        {
            // The reel ids stay a subquery, so the count runs as one SQL statement. Logs whose
            // bundle is missing from bundles are still counted.
            var reelBundleIds = _context.bundles.Where(x => x.IsReel).Select(x => x.BundleID).Distinct();
            return _context.coreplaylogs.Count(w => !reelBundleIds.Contains(w.BundleID) && w.PlayerID == playerId && w.Played >= dateFrom && w.Played <= dateTo);
        }
    }
}
