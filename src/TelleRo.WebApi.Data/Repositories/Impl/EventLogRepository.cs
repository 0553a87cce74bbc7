/*
 * Reads and writes player event-log rows through the Entity Framework context taken from the unit
 * of work. Two queries summarise matching download events per player, two insert paths write
 * batches inside an async-flowing transaction scope, and two readers return a player's latest log
 * time and a date-filtered view joined to event sources. LoggedUtc is held as a number and turned
 * into a DateTime with the ToDateTime extension.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Transactions;
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.Core.Extensions;
using TelleRo.WebApi.Data.Extensions;
using TelleRo.WebApi.Data.Models.EventLog;
using Microsoft.Extensions.Logging;
using MySql.Data.MySqlClient;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
	public class EventLogRepository : BaseRepository<coreeventlog>, IEventLogRepository
	{
		const int DownloadFileEventMagicNumber = 90210;
		const int DownloadStatusSuccessCode = 2;
		readonly AppContext _context;
		readonly ILogger<EventLogRepository> _logger;

		public EventLogRepository(IUnitOfWork uow, ILogger<EventLogRepository> logger) : base(uow)
		{
			// The unit of work must really be an AppContext; any other implementation makes this
			// cast throw when the repository is constructed.
			_context = (AppContext) uow;
			_logger = logger;
		}

	    public async Task<Dictionary<System.Guid,int>> CountDownloadedTracksAsync(IEnumerable<System.Guid> playerIds)
	    {
	        // Players with no matching rows are left out of the result rather than mapped to zero.
	        // For example, ids A and B where only A has three matching rows yield {A: 3}.
	        return await _context.coreeventlogs.Where(x => playerIds.Contains(x.PlayerID) && x.Code == DownloadFileEventMagicNumber && x.Log == DownloadStatusSuccessCode)
	            .GroupBy(x => x.PlayerID).ToDictionaryAsync(x => x.Key, y => y.Count());
	    }

	    public async Task<Dictionary<System.Guid, TrackDownladStatus>> GetTrackDownloadStausByPlayerAsync(System.Guid userId, System.Guid trackUrn)
	    {
	        // Covers only the client's players whose State is true. For each one it takes the
	        // newest matching event whose Data equals the track id string. A player with no such
	        // event gets Downloaded false and a null DownloadDateTime.
	        return await _context.players.Where(player => player.ClientID == userId && player.State == true)
	            .Select(
	                player =>
	                    new
	                    {
	                        playerId = player.PlayerID,
	                        playerName = player.Name,
	                        eventLog = _context.coreeventlogs.Where(
	                                cel =>
	                                    cel.PlayerID == player.PlayerID && cel.Code == DownloadFileEventMagicNumber &&
	                                    cel.Level == DownloadStatusSuccessCode &&
	                                    cel.Data == trackUrn.ToString()).OrderByDescending(x => x.LoggedUtc)
	                            .FirstOrDefault()
	                    })
	            .ToDictionaryAsync(x => x.playerId, x => new TrackDownladStatus()
	            {
	                PlayerName = x.playerName,
	                Downloaded = x.eventLog != null,
	                DownloadDateTime = x.eventLog?.LoggedUtc.ToDateTime()
	            });
	    }

	    public async Task AddAsync(IEnumerable<coreeventlog> logs)
		{
			// Async flow lets the ambient transaction follow the continuation after the await
			// below.
			using (var transaction = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled))
			{
				try
				{
					_context.coreeventlogs.AddRange(logs);

					await _context.SaveChangesAsync();

					// Reached only if the save succeeded; disposing the scope without this call
					// rolls the batch back.
					transaction.Complete();
				}
				catch (System.Data.Entity.Validation.DbEntityValidationException e)
				{
					// Only validation failures are logged here, and the rethrow keeps the original
					// stack; other exceptions pass through unlogged.
					_logger.LogError(e.DbEntityValidationExceptionToString());
					throw;
				}
			}
		}

		public async Task AddItemsAsync(IEnumerable<coreeventlog> logs)
		{
			using (var transaction = new TransactionScope(TransactionScopeAsyncFlowOption.Enabled))
			{
				foreach (var log in logs)
				{
					// INSERT IGNORE makes MySQL skip rows that would break a unique key instead of
					// failing, so duplicate rows do not abort the batch. Each log costs one round
					// trip.
					await _context.Database.ExecuteSqlCommandAsync("INSERT IGNORE INTO coreeventlog (EventID, PlayerID, SourceID, Log, Level, Code, Data, Exception, LoggedUtc) VALUES (@EventID, @PlayerID, @SourceID, @Log, @Level, @Code, @Data, @Exception, @LoggedUtc);",
						new MySqlParameter("EventID", log.EventID),
						new MySqlParameter("PlayerID", log.PlayerID),
						new MySqlParameter("SourceID", log.SourceID),
						new MySqlParameter("Log", log.Log),
						new MySqlParameter("Level", log.Level),
						new MySqlParameter("Code", log.Code),
						new MySqlParameter("Data", log.Data),
						new MySqlParameter("Exception", log.Exception),
						new MySqlParameter("LoggedUtc", log.LoggedUtc));
				}
				transaction.Complete();
			}
		}

		public System.DateTime? GetMaxLogDate(System.Guid playerId)
		{
			var maxLoggedUtc = _context.coreeventlogs.Where(x => x.PlayerID == playerId).Select(x => x.LoggedUtc).DefaultIfEmpty(0).Max();

			return maxLoggedUtc > 0 ? DateTimeExtensions.ToDateTime(maxLoggedUtc) : null;
		}

		public IQueryable<EventLogViewModel> GetEventLog(System.Guid playerId, long dateFrom, long dateTo)
		{
			// The inner join drops logs whose SourceID has no source row. The date range is
			// inclusive at both ends, and the query only runs once the caller enumerates it.
			return _context.coreeventlogs
				.Join(
					_context.coreeventsources,
					log => log.SourceID,
					eventlogSource => eventlogSource.SourceID,
					(log, eventlogSource) => new
					{
						log,
						eventlogSource
					}
				)
				.Where(
					x =>
					x.log.PlayerID == playerId &&
					x.log.LoggedUtc >= dateFrom &&
					x.log.LoggedUtc <= dateTo
				)
				.Select
				(
					x => new EventLogViewModel
					{
						Code = x.log.Code.Value,
						Data = x.log.Data,
						EventSource = x.eventlogSource.Name,
						Exception = x.log.Exception,
						Level = x.log.Level,
						LoggedUtc = x.log.LoggedUtc ?? 0
					}
				);
		}
	}
}
