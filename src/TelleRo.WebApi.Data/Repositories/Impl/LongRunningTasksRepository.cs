/*
 * Creates, reads and updates long-running task rows for one client through the AppContext that the
 * unit of work must be. CreateTask adds a row and saves it at once so it can return the new Id.
 * The two read methods filter by client and copy each entity into a DbLongRunningTask, casting
 * StatusId straight to the status enum. UpdateTask changes the tracked entity but does not save,
 * so its changes reach the database only when the shared context is saved afterwards.
 */
using TelleRo.Dto.Dal.LongRunningTasks;
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.EF.Entities.LongRunningTasks;

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class LongRuningTaskRepository
        : BaseRepository<LongRunningTaskEntity>
        , ILongRunningTasksRepository
    {
        private readonly AppContext _context;

        public LongRuningTaskRepository(IUnitOfWork uow)
            : base(uow)
        {
            // The unit of work must itself be the AppContext; a null or any other implementation
            // throws ArgumentNullException here.
            _context = uow as AppContext ?? throw new ArgumentNullException(nameof(uow));
        }

        public long CreateTask(Guid clientId, string queueId, long initialStatus = 1)
        {
            var entity = new LongRunningTaskEntity
            {
                ClientId = clientId,
                CreatedAtUTC = DateTime.UtcNow,
                StatusId = initialStatus,
                QueueId = queueId
            };
            _context.LongRunningTasks.Add(entity);

            // Id is read only after SaveChanges, so a key filled in by the store is set on the
            // entity before it is returned.
            _context.SaveChanges();

            return entity.Id;
        }

        public async Task<ICollection<DbLongRunningTask>> GetClientTasksByClientIdAsync(Guid clientId)
        {
            // Sorts by queue, then status, then the newest completion and creation times first
            // within each status.
            var data = await _context.LongRunningTasks
                .Where(x => x.ClientId == clientId)
                .OrderBy(x => x.QueueId)
                .ThenBy(x => x.StatusId)
                .ThenByDescending(x => x.CompletedAtUTC)
                .ThenByDescending(x => x.CreatedAtUTC)
                .ToListAsync();

            // Mapping happens in memory after ToListAsync; the enum cast does not check that
            // StatusId is a defined status.
            return data.Select(
                x => new DbLongRunningTask
                {
                    ClientId = x.ClientId,
                    CompletedAtUTC = x.CompletedAtUTC,
                    CreatedAtUTC = x.CreatedAtUTC,
                    Data = x.Data,
                    Id = x.Id,
                    Progress = x.Progress,
                    Status = (DbLongRunningTaskStatus) x.StatusId,
                    Queue = x.QueueId,
                    Comment = x.Comment
                })
                .ToList();
        }

        public DbLongRunningTask GetTaskById(long taskId, Guid clientId)
        {
            // Matching on both id and client returns null for another client's task;
            // SingleOrDefault throws if more than one row matches.
            var task = _context.LongRunningTasks
                .SingleOrDefault(x => x.Id == taskId && x.ClientId == clientId);
            if (task == null)
                return null;

            return new DbLongRunningTask
            {
                ClientId = task.ClientId,
                CompletedAtUTC = task.CompletedAtUTC,
                CreatedAtUTC = task.CreatedAtUTC,
                Data = task.Data,
                Id = task.Id,
                Progress = task.Progress,
                Status = (DbLongRunningTaskStatus) task.StatusId,
                Queue = task.QueueId,
                Comment = task.Comment
            };
        }

        /// <summary>
        /// Each argument left null is skipped, so callers can change one field, e.g. progress 0.5f
        /// alone, without touching the others.
        /// </summary>
        public void UpdateTask(long taskId, Guid clientId, DateTime? completedAtUtc = null, float? progress = null, long? statusId = null, string data = null)
        {
            var task = _context.LongRunningTasks
                .SingleOrDefault(x => x.Id == taskId && x.ClientId == clientId);
            if (task != null)
            {
                if (completedAtUtc.HasValue)
                    task.CompletedAtUTC = completedAtUtc;
                if (progress.HasValue)
                    task.Progress = progress.Value;
                // A status of zero or below is ignored, as is an empty data string, so neither can
                // be used to clear the stored value.
                if (statusId.HasValue && statusId.Value > 0)
                    task.StatusId = statusId.Value;
                if (!string.IsNullOrEmpty(data))
                    task.Data = data;
            }
        }
    }
}
