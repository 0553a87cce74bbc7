/*
 * A playlist on one player with its bundle. Start and End are nullable longs, the type ToTimeT
 * returns. It also holds StartTimeS and EndTimeS ints, shuffle, a byte WeekDays, Percent, name,
 * video flag and duration.
 */
using System;

namespace TelleRo.Cms.Dto.Dal.Music.Playlists
{
    public class PlaylistData
    {
        public Guid PlaylistID { get; set; }

        public Guid PlayerID { get; set; }

        public Guid BundleID { get; set; }

        public long? Start { get; set; }

        public long? End { get; set; }

        public int StartTimeS { get; set; }

        public int EndTimeS { get; set; }

        public bool Shuffle { get; set; }

        public byte WeekDays { get; set; }

        public int Percent { get; set; }

        public string Name { get; set; }

        public bool Video { get; set; }

        public TimeSpan Duration { get; set; }
    }
}
