/*
 * Schedules a reel on a player with date, time-of-day, weekday and play-order fields, plus a min5
 * value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class ReelSchedule
    {
        [Key]
        public Guid ReelSchedID { get; set; }

        public Guid ReelID { get; set; }

        public Guid PlayerID { get; set; }

        public long DateStart { get; set; }

        public long DateEnd { get; set; }

        public int min5 { get; set; }

        public int TimeStart { get; set; }

        public int TimeEnd { get; set; }

        public int PlayOrder { get; set; }

        public int WeekDays { get; set; }

        /// <summary>
        /// The foreign key is named by a string literal, so renaming ReelID requires changing this
        /// text as well.
        /// </summary>
        [ForeignKey("ReelID")]
        public virtual AdvertPlaylist reel { get; set; }
    }
}
