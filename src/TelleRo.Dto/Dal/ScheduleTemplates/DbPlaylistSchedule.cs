/*
 * Schedule record for a playlist owned by a client, with separate date and time-of-day ranges, a
 * percent, a shuffle flag and per-day flags.
 */
using System;

namespace TelleRo.Dto.Dal.ScheduleTemplates
{
    public class DbPlaylistSchedule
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
        /// Array length is not enforced here, and it is null until assigned.
        /// </summary>
        public bool[] WeekDays { get; set; }
    }
}
