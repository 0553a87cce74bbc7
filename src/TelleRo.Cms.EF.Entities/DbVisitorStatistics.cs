/*
 * Maps to visitor_statistics and stores, for a player and a TimeFrom to TimeTo span, an age and a
 * gender value.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    [Table("visitor_statistics")]
    public class DbVisitorStatistics
    {
        public long Id { get; set; }

        public Guid PlayerId { get; set; }

        public long TimeFrom { get; set; }

        public long TimeTo { get; set; }

        public int Age { get; set; }

        /// <summary>
        /// A bool, so only two values can be stored.
        /// </summary>
        public bool Gender { get; set; }
    }
}
