/*
 * Per-playlist row keyed by PlaylistID, holding player and bundle IDs, time bounds, a percent, a
 * shuffle flag and an int WeekDays.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class playlistext
    {
        [Key]
        public Guid PlaylistID { get; set; }

        public Guid PlayerID { get; set; }

        public Guid BundleID { get; set; }

        /// <summary>
        /// Nullable here, unlike the non-nullable Start and End in reel and corezoneloopspot.
        /// </summary>
        public long? Start { get; set; }

        public long? End { get; set; }

        public int StartTimeS { get; set; }

        public int EndTimeS { get; set; }

        public int Percent { get; set; }

        public bool Shuffle { get; set; }

        public int WeekDays { get; set; }
    }
}
