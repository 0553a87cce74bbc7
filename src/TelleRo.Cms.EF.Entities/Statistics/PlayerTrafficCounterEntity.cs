/*
 * Records a count for a player over the span from TimeFrom to TimeTo.
 */
using System;

namespace TelleRo.Cms.EF.Entities.Statistics
{
    public class PlayerTrafficCounterEntity
    {
        public long Id { get; set; }

        public Guid PlayerId { get; set; }

        public long TimeFrom { get; set; }

        public long TimeTo { get; set; }

        public int Count { get; set; }
    }
}
