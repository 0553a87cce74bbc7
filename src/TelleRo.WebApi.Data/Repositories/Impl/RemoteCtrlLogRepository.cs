/*
 * Stores and reads a player's remote-control log rows. AddLogsAsync inserts only the entries newer
 * than the newest row already stored for that player, then saves at once. GetLogs returns the
 * player's rows within an inclusive time window, with each time marked as UTC. Both methods build
 * their queries on the queryable from the base repository.
 */
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.Auth;
using TelleRo.WebApi.Data.Models.RemoteControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class RemoteCtrlLogRepository : BaseRepository<remote_ctrl_log>, IRemoteCtrlLogRepository
    {
        public RemoteCtrlLogRepository(IUnitOfWork uow) : base(uow) { }

        /// <summary>
        /// Expression-bodied, so each use calls GetRepositoryQueryable again, and each query below
        /// runs on its own.
        /// </summary>
        private IQueryable<remote_ctrl_log> Model => GetRepositoryQueryable();

        public Task AddLogsAsync(Guid playerId, IEnumerable<LogEntry> logEntries)
        {
            // The cut-off is the player's latest stored LoggedUtc, or the minimum date when the
            // player has no rows yet, so a new player keeps almost every entry.
            var lastLoggedEventDateTime = Model.Any(x => x.PlayerId == playerId) ? Model.Where(x => x.PlayerId == playerId).Max(x => x.LoggedUtc) : DateTime.MinValue.ToUniversalTime();

            // The strict > drops entries at or before the cut-off: if the newest stored row is at
            // 12:00:00, an incoming 12:00:00 entry is skipped as a repeat. The Select is lazy and
            // only runs when AddRange enumerates it.
            IEnumerable<remote_ctrl_log> newLogs = logEntries.Where(x => x.LoggedUtc > lastLoggedEventDateTime)
                                            .Select(x => new remote_ctrl_log() { Code = x.Code, Data = x.Data, Level = x.Level, PlayerId = playerId, SourceId = x.SourceId, LoggedUtc = x.LoggedUtc });

            UnitOfWork.AddRange(newLogs);
            return UnitOfWork.SaveChangesAsync();

        }

        public IEnumerable<LogEntry> GetLogs(Guid playerId, DateTime dateFrom, DateTime dateTo)
        {
            // Both bounds are converted to UTC and both are inclusive; a Local 10:00 in UTC+2
            // makes the query start at 08:00 UTC.
            var utcDateFrom = dateFrom.ToUniversalTime();
            var utcDateTo = dateTo.ToUniversalTime();
            var logEntries = Model.Where(log => log.PlayerId == playerId && log.LoggedUtc >= utcDateFrom && log.LoggedUtc <= utcDateTo)
                                  .Select(log => new LogEntry
                                  {
                                      Id = log.Id,
                                      PlayerId = log.PlayerId,
                                      Code = log.Code,
                                      Data = log.Data,
                                      Level = log.Level,
                                      SourceId = log.SourceId,
                                      SourceName = log.coreeventsource.Name,
                                      LoggedUtc = log.LoggedUtc
                                  })
                                  .ToList();

            // convert time to UTC to allow UI re-convert it to local time zone
            foreach (LogEntry entry in logEntries)
            {
                // SpecifyKind keeps the ticks and only sets Kind, so the time is not shifted.
                // Changing the entries here works because ToList has already copied the rows into
                // memory.
                entry.LoggedUtc = DateTime.SpecifyKind(entry.LoggedUtc, DateTimeKind.Utc);
            }

            return logEntries;
        }

    }
}
