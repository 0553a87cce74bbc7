/*
 * Entity mapped to the Reels table, one row per ReelRecordID, linking a player to a bundle with
 * Start/End bounds, timing ints and a play order.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    [Table("Reels")]
    public class reel
    {
        [Key]
        public Guid ReelRecordID { get; set; }

        public Guid PlayerID { get; set; }

        public Guid BundleID { get; set; }

        public long Start { get; set; }

        public long End { get; set; }

        public int StartTimeS { get; set; }

        public int EndTimeS { get; set; }

        /// <summary>
        /// Min5Mask and WeekDays are plain ints; this class does not check their bits.
        /// </summary>
        public int Min5Mask { get; set; }

        public int WeekDays { get; set; }

        public int PlayOrder { get; set; }
    }
}
