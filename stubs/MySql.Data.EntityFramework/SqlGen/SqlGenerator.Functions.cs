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
            if (function.NamespaceName != "Edm")
            {
                throw new NotSupportedException("MariaDB provider: the store function " + function.FullName + " is not supported.");
            }
            return Canonical(function.Name, arguments);
        }

        private static string Canonical(string name, string[] arguments)
        {
            // This stub maps only ToLower, CurrentDateTime, TruncateTime and AddHours and throws
            // for any other Edm function; the MySQL provider translates many more canonical
            // functions.
            switch (name)
            {
                case "ToLower":
                    return "LOWER(" + arguments[0] + ")";

                // Date and time.
                case "CurrentDateTime":
                    return "NOW(6)";
                case "TruncateTime":
                    return "CAST(DATE(" + arguments[0] + ") AS DATETIME)";
                case "AddHours":
                    return DateAdd(arguments, "HOUR");

                default:
                    throw new NotSupportedException("MariaDB provider: the canonical function Edm." + name + " is not supported.");
            }
        }

        private static string DateAdd(string[] arguments, string unit)
        {
            return "DATE_ADD(" + arguments[0] + ", INTERVAL (" + arguments[1] + ") " + unit + ")";
        }
    }
}
