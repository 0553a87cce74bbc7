using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.RemoteControl;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides remote control log data access.
    /// </summary>
    public interface IRemoteCtrlLogRepository : IRepository<remote_ctrl_log>
    {
        /// <summary>
        /// Adds the new remote control logs entries.
        /// </summary>
        /// <param name="playerId">Unique identifier of the player related to the specified log row.</param>
        /// <param name="logEntries">The log entries.</param>
        Task AddLogsAsync(Guid playerId, IEnumerable<LogEntry> logEntries);

        /// <summary>
        /// Gets the remote control service log for the specified player.
        /// </summary>
        /// <param name="playerId">The player unique identifier.</param>
        /// <param name="dateFrom">Period start date.</param>
        /// <param name="dateTo">Period end date.</param>
        IEnumerable<LogEntry> GetLogs(Guid playerId, DateTime dateFrom, DateTime dateTo);
    }
}
