// Stand-in for MySQL's EF6 provider (package MySql.Data.EntityFramework), written for this project.
// EF6 canonical functions (namespace "Edm") written as MariaDB SQL.

using System;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Linq;

namespace MySql.Data.EntityFramework.SqlGen
{
    internal sealed partial class SqlGenerator
    {
        private string Function(DbFunctionExpression expression)
        {
            var function = expression.Function;
            var arguments = expression.Arguments.Select(Scalar).ToArray();
            if (function.NamespaceName == "Edm")
            {
                return Canonical(function.Name, arguments);
            }
            if (function.BuiltInAttribute)
            {
                var name = function.StoreFunctionNameAttribute ?? function.Name;
                return function.NiladicFunctionAttribute ? name : name + "(" + string.Join(", ", arguments) + ")";
            }
            // A function defined in the database (mapped with [DbFunction] and a store model function).
            return SqlText.Quote(function.StoreFunctionNameAttribute ?? function.Name) + "(" + string.Join(", ", arguments) + ")";
        }

        private static string Canonical(string name, string[] a)
        {
            switch (name)
            {
                // Strings (canonical positions are 1-based, as in MariaDB).
                case "Concat":
                    return "CONCAT(" + a[0] + ", " + a[1] + ")";
                case "Contains":
                    return "(LOCATE(" + a[1] + ", " + a[0] + ") > 0)";
                case "StartsWith":
                    return "(LEFT(" + a[0] + ", CHAR_LENGTH(" + a[1] + ")) = " + a[1] + ")";
                case "EndsWith":
                    return "(RIGHT(" + a[0] + ", CHAR_LENGTH(" + a[1] + ")) = " + a[1] + ")";
                case "IndexOf":
                    return "LOCATE(" + a[0] + ", " + a[1] + ")";
                case "Length":
                    return "CHAR_LENGTH(" + a[0] + ")";
                case "Substring":
                    return "SUBSTRING(" + a[0] + ", " + a[1] + ", " + a[2] + ")";
                case "Left":
                case "Right":
                case "Replace":
                case "Reverse":
                case "Trim":
                case "LTrim":
                case "RTrim":
                    return name.ToUpperInvariant() + "(" + string.Join(", ", a) + ")";
                case "ToUpper":
                    return "UPPER(" + a[0] + ")";
                case "ToLower":
                    return "LOWER(" + a[0] + ")";

                // Date and time.
                case "CurrentDateTime":
                    return "NOW(6)";
                case "CurrentUtcDateTime":
                    return "UTC_TIMESTAMP(6)";
                case "Year":
                case "Month":
                case "Hour":
                case "Minute":
                case "Second":
                case "DayOfYear":
                    return name.ToUpperInvariant() + "(" + a[0] + ")";
                case "Day":
                    return "DAYOFMONTH(" + a[0] + ")";
                case "Millisecond":
                    return "(MICROSECOND(" + a[0] + ") DIV 1000)";
                case "TruncateTime":
                    return "CAST(DATE(" + a[0] + ") AS DATETIME)";
                case "AddYears":
                    return DateAdd(a, "YEAR");
                case "AddMonths":
                    return DateAdd(a, "MONTH");
                case "AddDays":
                    return DateAdd(a, "DAY");
                case "AddHours":
                    return DateAdd(a, "HOUR");
                case "AddMinutes":
                    return DateAdd(a, "MINUTE");
                case "AddSeconds":
                    return DateAdd(a, "SECOND");
                case "AddMilliseconds":
                    return "DATE_ADD(" + a[0] + ", INTERVAL (" + a[1] + ") * 1000 MICROSECOND)";
                case "AddMicroseconds":
                    return DateAdd(a, "MICROSECOND");
                case "AddNanoseconds":
                    return "DATE_ADD(" + a[0] + ", INTERVAL (" + a[1] + ") DIV 1000 MICROSECOND)";
                case "DiffYears":
                    return DateDiff(a, "YEAR");
                case "DiffMonths":
                    return DateDiff(a, "MONTH");
                case "DiffDays":
                    return DateDiff(a, "DAY");
                case "DiffHours":
                    return DateDiff(a, "HOUR");
                case "DiffMinutes":
                    return DateDiff(a, "MINUTE");
                case "DiffSeconds":
                    return DateDiff(a, "SECOND");
                case "DiffMilliseconds":
                    return "(" + DateDiff(a, "MICROSECOND") + " DIV 1000)";
                case "DiffMicroseconds":
                    return DateDiff(a, "MICROSECOND");
                case "DiffNanoseconds":
                    return "(" + DateDiff(a, "MICROSECOND") + " * 1000)";
                case "CreateDateTime":
                    return "TIMESTAMP(MAKEDATE(" + a[0] + ", 1) + INTERVAL ((" + a[1] + ") - 1) MONTH + INTERVAL ((" + a[2] + ") - 1) DAY, "
                        + "MAKETIME(" + a[3] + ", " + a[4] + ", " + a[5] + "))";
                case "CreateTime":
                    return "MAKETIME(" + a[0] + ", " + a[1] + ", " + a[2] + ")";

                // Math.
                case "Abs":
                case "Ceiling":
                case "Floor":
                case "Power":
                case "Round":
                case "Truncate":
                    return name.ToUpperInvariant() + "(" + string.Join(", ", a) + ")";

                // Bitwise operators work on unsigned 64-bit values in MariaDB; C# expects signed ones.
                case "BitwiseAnd":
                    return "CAST((" + a[0] + " & " + a[1] + ") AS SIGNED)";
                case "BitwiseOr":
                    return "CAST((" + a[0] + " | " + a[1] + ") AS SIGNED)";
                case "BitwiseXor":
                    return "CAST((" + a[0] + " ^ " + a[1] + ") AS SIGNED)";
                case "BitwiseNot":
                    return "CAST(~" + a[0] + " AS SIGNED)";

                case "NewGuid":
                    return "UUID()";

                default:
                    throw new NotSupportedException("MariaDB provider: the canonical function Edm." + name + " is not supported.");
            }
        }

        private static string DateAdd(string[] a, string unit)
        {
            return "DATE_ADD(" + a[0] + ", INTERVAL (" + a[1] + ") " + unit + ")";
        }

        /// <summary>Whole units from the first to the second value (TIMESTAMPDIFF semantics).</summary>
        private static string DateDiff(string[] a, string unit)
        {
            return "TIMESTAMPDIFF(" + unit + ", " + a[0] + ", " + a[1] + ")";
        }
    }
}
