// Stand-in for MySQL's EF6 provider (package MySql.Data.EntityFramework), written for this project.
// Quoting of identifiers and formatting of literals for MariaDB / MySQL.

using System;
using System.Globalization;
using System.Text;

namespace MySql.Data.EntityFramework.SqlGen
{
    internal static class SqlText
    {
        public static string Quote(string identifier)
        {
            return "`" + identifier.Replace("`", "``") + "`";
        }

        public static string Column(string alias, string column)
        {
            return Quote(alias) + "." + Quote(column);
        }

        /// <summary>A string literal for the default sql_mode (backslash is an escape character).</summary>
        public static string String(string value)
        {
            var sb = new StringBuilder(value.Length + 2);
            sb.Append('\'');
            foreach (var c in value)
            {
                switch (c)
                {
                    case '\'':
                        sb.Append("''");
                        break;
                    case '\\':
                        sb.Append("\\\\");
                        break;
                    case '\0':
                        sb.Append("\\0");
                        break;
                    default:
                        sb.Append(c);
                        break;
                }
            }
            sb.Append('\'');
            return sb.ToString();
        }

        /// <summary>Renders a CLR constant as a MariaDB literal.</summary>
        public static string Literal(object value)
        {
            switch (value)
            {
                case null:
                case DBNull:
                    return "NULL";
                case bool b:
                    return b ? "1" : "0";
                case string s:
                    return String(s);
                case char ch:
                    return String(ch.ToString());
                case Guid g:
                    return String(g.ToString("D"));
                case DateTime dt:
                    return "TIMESTAMP'" + dt.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "'";
                case DateTimeOffset dto:
                    return "TIMESTAMP'" + dto.UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "'";
                case TimeSpan ts:
                    return "CAST(" + String(Time(ts)) + " AS TIME(6))";
                case byte[] bytes:
                    return "X'" + Convert.ToHexString(bytes) + "'";
                case float f:
                    return Double(f);
                case double d:
                    return Double(d);
                case decimal m:
                    return m.ToString(CultureInfo.InvariantCulture);
                case Enum e:
                    return Convert.ToInt64(e, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case IFormattable number:
                    // byte, sbyte, short, ushort, int, uint, long, ulong
                    return number.ToString(null, CultureInfo.InvariantCulture);
                default:
                    throw new NotSupportedException("MariaDB provider: constants of type " + value.GetType() + " are not supported.");
            }
        }

        private static string Double(double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d))
            {
                throw new NotSupportedException("MariaDB provider: NaN and infinite values cannot be sent to MariaDB.");
            }
            var text = d.ToString("R", CultureInfo.InvariantCulture);
            // The E notation makes MariaDB treat the literal as DOUBLE rather than DECIMAL.
            return text.Contains('E') ? text : text + "E0";
        }

        private static string Time(TimeSpan ts)
        {
            var sign = ts < TimeSpan.Zero ? "-" : "";
            var abs = ts.Duration();
            var hours = (long)abs.TotalHours;
            return string.Format(
                CultureInfo.InvariantCulture,
                "{0}{1:00}:{2:00}:{3:00}.{4:000000}",
                sign,
                hours,
                abs.Minutes,
                abs.Seconds,
                abs.Ticks % TimeSpan.TicksPerSecond / TimeSpan.TicksPerMicrosecond);
        }
    }
}
