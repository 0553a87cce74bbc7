/*
 * Playlist scheduled from a bundle: Start–End dates, a daily StartTime–EndTime window, days as
 * DayOfWeek values (the shape ToDayOfWeeks returns), priority, shuffle, TotalHours as text and
 * last update.
 */
using System;
using System.Collections.Generic;

namespace TelleRo.Cms.Dto.Dal.Music.Playlists
{
    public class DbRmpPlaylistWithSchedule
    {
        public string Name { get; set; }

        public Guid BundleId { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public IEnumerable<DayOfWeek> DayOfWeeks { get; set; }

        public int Priority { get; set; }

        public bool Shuffle { get; set; }

        public string TotalHours { get; set; }

        public DateTime Updated { get; set; }
    }
}
