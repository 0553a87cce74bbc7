/*
 * Stores one event-based advert schedule. It links a playlist to an event, has a suppress-ads
 * flag, and holds date, time-of-day, weekday and play-order values as plain numbers.
 */
using System;

namespace TelleRo.Cms.EF.Entities.AdvertSchedules
{
    public class AdvertEventSchedule
    {
        public long Id { get; set; }

        public Guid PlaylistId { get; set; }

        public string EventId { get; set; }

        public bool SuppressAds { get; set; }

        public long DateStart { get; set; }

        public long DateEnd { get; set; }

        public int TimeStart { get; set; }

        public int TimeEnd { get; set; }

        public int PlayOrder { get; set; }

        public int WeekDays { get; set; }
    }
}
