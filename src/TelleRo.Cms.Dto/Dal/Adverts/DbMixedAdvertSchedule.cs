/*
 * One schedule of an advert: date range, optional daily time window, play order, playlist,
 * schedule id and type, target players, event, ad suppression, an Every count and PlayAtStr times.
 * Min5 and WeekDays have the shapes that ToMin5Collection and ToWeekDaysBoolArray return.
 */
using System;

namespace TelleRo.Cms.Dto.Dal.Adverts
{
    public class DbMixedAdvertSchedule
    {
        public DateTime DateStart { get; set; }

        public DateTime DateEnd { get; set; }

        public int[] Min5 { get; set; }

        public bool[] WeekDays { get; set; }

        public TimeSpan? TimeStart { get; set; }

        public TimeSpan? TimeEnd { get; set; }

        public int? PlayOrder { get; set; }

        public Guid PlaylistId { get; set; }

        public long ScheduleId { get; set; }

        public string ScheduleType { get; set; }

        public Guid[] PlayerIds { get; set; }

        public string Event { get; set; }

        public bool SuppressAds { get; set; }

        public int Every { get; set; }

        public TimeSpan[] PlayAtStr { get; set; }
    }
}
