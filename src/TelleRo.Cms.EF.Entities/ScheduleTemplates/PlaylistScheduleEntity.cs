/*
 * Maps to PlaylistSchedules and schedules one playlist for a client. It holds a date range, a
 * daily time window, a percent value, a shuffle flag and weekdays stored as text.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities.ScheduleTemplates
{
    [Table("PlaylistSchedules")]
    public class PlaylistScheduleEntity
    {
        public long Id { get; set; }

        public Guid ForPlaylistId { get; set; }

        public Guid OwnedByClientId { get; set; }

        public DateTime DateStart { get; set; }

        public DateTime DateEnd { get; set; }

        public TimeSpan TimeStart { get; set; }

        public TimeSpan TimeEnd { get; set; }

        public int Percent { get; set; }

        public bool Shuffle { get; set; }

        /// <summary>
        /// Weekdays are text here, unlike the integer WeekDays fields of the advert schedules.
        /// </summary>
        public string WeekDaysStr { get; set; }
    }
}
