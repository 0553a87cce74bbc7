/*
 * One limits row per player, keyed by PlayerID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playerlimit
    {
        [Key]
        public Guid PlayerID { get; set; }

        /// <summary>
        /// An int rather than a bool; the day, week and month limits are longs, and DaysOfWeekMask
        /// is an int this class does not validate.
        /// </summary>
        public int LimitsEnabled { get; set; }

        public long DayLimit { get; set; }

        public long WeekLimit { get; set; }

        public long MonthLimit { get; set; }

        public int TimeFrom { get; set; }

        public int TimeTo { get; set; }

        public int DaysOfWeekMask { get; set; }

        public int TrialDays { get; set; }

        public DateTime EndDate { get; set; }
    }
}
