/*
 * Join row linking players to a PlayerExclusion, keyed by both ids, with a navigation to the
 * exclusion.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class PlayerExclusionMap
    {
        [Key, Column(Order = 0)]
        public long PlayerExclusionId { get; set; }

        [Key, Column(Order = 1)]
        public Guid PlayerId { get; set; }

        public virtual PlayerExclusion PlayerExclusion { get; set; }
    }
}
