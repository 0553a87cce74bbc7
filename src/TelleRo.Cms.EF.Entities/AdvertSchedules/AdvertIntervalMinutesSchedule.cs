/*
 * Stores an advert schedule that ties a playlist to an IntervalMinutes value. It also holds date,
 * time-of-day and weekday bounds and a PlayOrder, all as plain numbers.
 */
using System;

namespace TelleRo.Cms.EF.Entities.AdvertSchedules
{
    public class AdvertIntervalMinutesSchedule
    {
        public long Id { get; set; }

        public Guid PlaylistId { get; set; }

        public int IntervalMinutes { get; set; }

        public long DateStart { get; set; }

        public long DateEnd { get; set; }

        public int TimeStart { get; set; }

        public int TimeEnd { get; set; }

        public int PlayOrder { get; set; }

        public int WeekDays { get; set; }
    }
}
