/*
 * Data-layer record of a client's task in a named queue, with status, float progress, text data
 * and comment, a UTC creation time and a nullable completion time.
 */
using System;

namespace TelleRo.Dto.Dal.LongRunningTasks
{
    public class DbLongRunningTask
    {
        public long Id { get; set; }

        public Guid ClientId { get; set; }

        public string Queue { get; set; }

        public DbLongRunningTaskStatus Status { get; set; }

        public float Progress { get; set; }

        public string Data { get; set; }

        public string Comment { get; set; }

        public DateTime CreatedAtUTC { get; set; }

        public DateTime? CompletedAtUTC { get; set; }
    }
}
