/*
 * Entity row that ties a booking and a bundle to an optional zone loop, with long Start/End
 * values, int StartTimeS/EndTimeS, an optional length, a play order and an int WeekDays.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class corezoneloopspot
    {
        [Key]
        public Guid ZoneLoopSpotID { get; set; }

        /// <summary>
        /// Nullable, so a spot can be saved without belonging to any zone loop.
        /// </summary>
        public Guid? ZoneLoopID { get; set; }

        public Guid BookingID { get; set; }

        public Guid BundleID { get; set; }

        public long Start { get; set; }

        public long End { get; set; }

        public int StartTimeS { get; set; }

        public int EndTimeS { get; set; }

        public int? LengthS { get; set; }

        public int PlayOrder { get; set; }

        public int WeekDays { get; set; }
    }
}
