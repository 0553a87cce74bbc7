/*
 * Checks the long-running task repository: tasks are created and updated for one client, then read
 * back in a new unit of work, where each read is limited to the client that owns the task.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Updates
{
    public class LongRunningTasksRepositoryTests
    {
        [Fact]
        public async Task CreateReadAndUpdateTasks()
        {
            var clientId = Guid.NewGuid();
            long first, second;
            using (var uow = Db.NewUnitOfWork())
            {
                ILongRunningTasksRepository tasks = new LongRuningTaskRepository(uow);
                first = tasks.CreateTask(clientId, "export");
                // The third argument sets the starting status; the read below still finds 2 after
                // the later update passes status 0 and empty data.
                second = tasks.CreateTask(clientId, "export", 2);
                tasks.CreateTask(Guid.NewGuid(), "export");

                var done = new DateTime(2026, 3, 1, 12, 0, 0);
                tasks.UpdateTask(first, clientId, done, 1f, 3, "result");
                tasks.UpdateTask(second, clientId, statusId: 0, data: "");
                ((IUnitOfWork)uow).SaveChanges();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                ILongRunningTasksRepository tasks = new LongRuningTaskRepository(uow);
                var listed = await tasks.GetClientTasksByClientIdAsync(clientId);
                // Only this client's two tasks are listed, newest first; the task of the other
                // client is left out.
                Assert.Equal(new[] { second, first }, listed.Select(x => x.Id));
                var task = tasks.GetTaskById(first, clientId);
                Assert.Equal((3L, 1f, "result", "export"), ((long)task.Status, task.Progress, task.Data, task.Queue));
                Assert.Equal(new DateTime(2026, 3, 1, 12, 0, 0), task.CompletedAtUTC);
                Assert.Equal(2L, (long)tasks.GetTaskById(second, clientId).Status);
                // Asking with another client's id returns null rather than the task.
                Assert.Null(tasks.GetTaskById(first, Guid.NewGuid()));
            }
        }
    }
}
