namespace TelleRo.WebApi.Data.Repositories.Impl
{
    /// <summary>
    /// Specifiers for MySQL DATE_FORMAT, joined with no separators; %c and %k are not zero-padded,
    /// so output length varies with month and hour.
    /// </summary>
    internal static class MySqlDateTimeFromats
    {
        /// <summary>The year, numeric, four digits - “1999”, “2003”.</summary>
        public const string YEAR = "%Y";

        /// <summary>The year and month, numeric (1 or 2 digits).</summary>
        public const string YEAR_MONTH = "%Y%c";

        /// <summary>The year, month (1 or 2 digits) and day of the month (2 digits).</summary>
        public const string YEAR_MONTH_DAY = "%Y%c%d";

        /// <summary>The year, month (1 or 2 digits), day of the month (2 digits) and hour in 24-hour format (1 or 2 digits).</summary>
        public const string YEAR_MONTH_DAY_HOUR = "%Y%c%d%k";

        /// <summary>The year, month (1 or 2 digits), day of the month (2 digits), hour in 24-hour format (1 or 2 digits) and minutes (2 digits).</summary>
        public const string YEAR_MONTH_DAY_HOUR_MINUTE = "%Y%c%d%k%i";
    }
}
