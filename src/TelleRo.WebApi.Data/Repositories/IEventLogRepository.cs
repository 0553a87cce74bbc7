using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.EventLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides device event log data access.
    /// </summary>
    public interface IEventLogRepository : IRepository<coreeventlog>
    {
        /// <summary>
        /// Counts the successfully downloaded tracks of each player.
        /// </summary>
        Task<Dictionary<Guid, int>> CountDownloadedTracksAsync(IEnumerable<Guid> playerIds);

        /// <summary>
        /// Gets the download status of the track on each active player of the client.
        /// </summary>
        Task<Dictionary<Guid, TrackDownladStatus>> GetTrackDownloadStausByPlayerAsync(Guid userId, Guid trackUrn);

        /// <summary>
        /// Adds event log records.
        /// </summary>
        Task AddAsync(IEnumerable<coreeventlog> logs);

        /// <summary>
        /// Adds event log records, skipping those already stored.
        /// </summary>
        Task AddItemsAsync(IEnumerable<coreeventlog> logs);

        /// <summary>
        /// Gets max date of the latest event log entry of the player.
        /// </summary>
        DateTime? GetMaxLogDate(Guid playerId);

        /// <summary>
        /// Retrieves event logs by the player and UTC time period.
        /// </summary>
        IQueryable<EventLogViewModel> GetEventLog(Guid playerId, long dateFrom, long dateTo);
    }
}
