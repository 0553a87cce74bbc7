using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.PlayLogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides play log data access.
    /// </summary>
    public interface IPlayLogRepository : IRepository<coreplaylog>
    {
        /// <summary>
        /// Add play log records.
        /// </summary>
        Task AddItemsAsync(IEnumerable<coreplaylog> items);

        /// <summary>
        /// Retrieve playlogs of the bundles by desired playerIDs and UTC time period.
        /// </summary>
        IQueryable<PlayLogJoin> GetBundlePlayLogByUser(Guid[] playerIds, long dateFrom, long dateTo);

        /// <summary>
        /// Gets max date of the latest play log entry of the player.
        /// </summary>
        /// <param name="playerId">The player unique identifier.</param>
        DateTime? GetMaxLogDate(Guid playerId);

        /// <summary>
        /// Retrieves playlogs by desired playerID and UTC time period.
        /// </summary>
        IQueryable<PlayLogJoin> GetPlayLog(Guid playerId, long dateFrom, long dateTo);

        /// <summary>
        /// Retrieve playlogs by the player unique identifier and date range.
        /// </summary>
        /// <param name="playerId">The player unique identifier.</param>
        /// <param name="dateFrom">Start date.</param>
        /// <param name="dateTo">End date.</param>
        IEnumerable<PlayLog> GetPlayLogList(Guid playerId, long dateFrom, long dateTo);

        /// <summary>
        /// Count playlogs by desired playerID and UTC time period.
        /// </summary>
        int PlayLogCount(Guid playerId, long dateFrom, long dateTo);
    }
}
