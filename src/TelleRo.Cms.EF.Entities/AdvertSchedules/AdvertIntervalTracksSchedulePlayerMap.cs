/*
 * Join row linking a schedule id to a player id; the pair forms the composite key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities.AdvertSchedules
{
    public class AdvertIntervalTracksSchedulePlayerMap
    {
        /// <summary>
        /// DatabaseGenerated(None) stops this numeric key part from being database-generated, so
        /// callers must supply the schedule id.
        /// </summary>
        [Key, Column(Order = 0), DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long ScheduleId { get; set; }

        [Key, Column(Order = 1)]
        public Guid PlayerId { get; set; }
    }
}
