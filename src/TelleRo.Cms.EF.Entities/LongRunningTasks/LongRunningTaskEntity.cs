/*
 * Maps to LongRunningTasks and tracks a client task: its queue id, status id, progress, data and
 * comment, and its UTC creation and completion times.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities.LongRunningTasks
{
    [Table("LongRunningTasks")]
    public class LongRunningTaskEntity
    {
        public long Id { get; set; }

        public Guid ClientId { get; set; }

        public string QueueId { get; set; }

        public long StatusId { get; set; }

        public float Progress { get; set; }

        public string Data { get; set; }

        public string Comment { get; set; }

        public DateTime CreatedAtUTC { get; set; }

        /// <summary>
        /// Nullable, so a task may have no completion time recorded.
        /// </summary>
        public DateTime? CompletedAtUTC { get; set; }
    }
}
