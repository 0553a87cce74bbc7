/*
 * Schedule entry for a player, keyed by PlayerID then ScheduleID, with a TimeSpan window, a
 * colour, weekday flags and a Process flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playerschedule
    {
        [Key, Column(Order = 0)]
        public Guid PlayerID { get; set; }

        [Key, Column(Order = 1)]
        public Guid ScheduleID { get; set; }

        public Guid? PlSchedID { get; set; }

        public Guid? ClientID { get; set; }

        public string Name { get; set; }

        public TimeSpan Start { get; set; }

        public TimeSpan End { get; set; }

        public string Color { get; set; }

        /// <summary>
        /// ALL is stored as its own column beside the seven day flags; this class does not derive
        /// either from the other.
        /// </summary>
        public bool ALL { get; set; }

        public bool Mon { get; set; }

        public bool Tue { get; set; }

        public bool Wed { get; set; }

        public bool Thu { get; set; }

        public bool Fri { get; set; }

        public bool Sat { get; set; }

        public bool Sun { get; set; }

        public bool Process { get; set; }
    }
}
