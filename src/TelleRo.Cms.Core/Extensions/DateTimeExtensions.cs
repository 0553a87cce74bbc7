using System;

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
    }
}
