using System;
using System.Collections.Generic;
using System.Linq;

namespace TelleRo.Cms.Core.Extensions
{
    /// <summary>
    /// Conversions between DateTime and the unix times (seconds since 1970-01-01) that the database stores.
    /// </summary>
    public static class DateTimeExtensions
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);

        public static long? ToTimeT(this DateTime dateTime)
        {
            return (long)(dateTime - UnixEpoch).TotalSeconds;
        }

        public static long? ToTimeT(this DateTime? dateTime)
        {
            return dateTime?.ToTimeT();
        }

        public static DateTime ToDateTime(this long timeT)
        {
            return UnixEpoch.AddSeconds(timeT);
        }

        public static DateTime ToDateTime(this long? timeT, DateTime defaultValue)
        {
            return timeT?.ToDateTime() ?? defaultValue;
        }

        public static DateTime? ToDateTime(this long? timeT)
        {
            return timeT?.ToDateTime();
        }

        /// <summary>
        /// Minutes of the hour (multiples of 5) as a mask: minute m is bit m / 5.
        /// </summary>
        public static int ToMin5Mask(this IEnumerable<int> minutes)
        {
            return minutes.Aggregate(0, (mask, m) => mask | (1 << (m / 5)));
        }

        /// <summary>
        /// The days whose flag is set: index i is (DayOfWeek)i.
        /// </summary>
        public static IEnumerable<DayOfWeek> ToDayOfWeeks(this bool[] weekDays)
        {
            return weekDays.Select((set, i) => new { set, i }).Where(x => x.set).Select(x => (DayOfWeek)x.i).ToList();
        }

        public static IEnumerable<DayOfWeek> ToDayOfWeeks(this int mask)
        {
            return mask.ToWeekDaysBoolArray().ToDayOfWeeks();
        }

        /// <summary>
        /// The days as a mask: day d is bit (int)d.
        /// </summary>
        public static int ToDaysOfWeekMask(this IEnumerable<DayOfWeek> days)
        {
            return days.Aggregate(0, (mask, d) => mask | (1 << (int)d));
        }

        /// <summary>
        /// The minutes of the hour that a Min5 mask holds: bit i is minute i * 5.
        /// </summary>
        public static IEnumerable<int> ToMin5Collection(this int mask)
        {
            return Enumerable.Range(0, 12).Where(i => (mask & (1 << i)) != 0).Select(i => i * 5);
        }

        /// <summary>
        /// A week days mask as seven flags: index i is bit i, (DayOfWeek)i.
        /// </summary>
        public static bool[] ToWeekDaysBoolArray(this int mask)
        {
            return Enumerable.Range(0, 7).Select(i => (mask & (1 << i)) != 0).ToArray();
        }
    }
}
