/*
 * Contract for long-running task records tied to a client id, with create, list, fetch-by-id and
 * update.
 */
using TelleRo.Cms.EF.Entities.LongRunningTasks;
using TelleRo.Dto.Dal.LongRunningTasks;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides long-running tasks repository methods.
    /// </summary>
    public interface ILongRunningTasksRepository : IRepository<LongRunningTaskEntity>
    {
        /// <summary>
        /// Returns the new task's long id; initialStatus is 1 unless a value is given.
        /// </summary>
        long CreateTask(Guid clientId, string queueId, long initialStatus = 1);

        Task<ICollection<DbLongRunningTask>> GetClientTasksByClientIdAsync(Guid clientId);

        DbLongRunningTask GetTaskById(long taskId, Guid clientId);

        /// <summary>
        /// Every argument after clientId is optional and defaults to null.
        /// </summary>
        void UpdateTask(long taskId, Guid clientId, DateTime? completedAtUtc = null, float? progress = null, long? statusId = null, string data = null);
    }
}
