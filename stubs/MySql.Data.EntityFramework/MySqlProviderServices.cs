// Stand-in for MySQL's EF6 provider (package MySql.Data.EntityFramework), written for this project.
// The EF6 provider services: manifest token, provider manifest and command definitions.

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using System.Text.RegularExpressions;
using MySql.Data.EntityFramework.SqlGen;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    public sealed class MySqlProviderServices : DbProviderServices
    {
        public const string ProviderInvariantName = "MySql.Data.MySqlClient";

        /// <summary>Token used when the connection is not open; the manifest is the same for every version.</summary>
        public const string DefaultManifestToken = "10.11";

        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        // Built on first use: loading a manifest needs the DbConfiguration, which is still being built when Instance is created.
        private readonly Lazy<MySqlProviderManifest> manifest = new Lazy<MySqlProviderManifest>(() => new MySqlProviderManifest());

        private MySqlProviderServices()
        {
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // The connection is not opened here: inside a TransactionScope that would enlist it in the
            // transaction, and MySql.Data allows only one open connection per transaction.
            if (connection.State != ConnectionState.Open)
            {
                // A closed connection gives the fixed default token here, whereas the library's
                // provider opens a separate connection of its own to read the server version.
                return DefaultManifestToken;
            }
            // MariaDB reports e.g. "5.5.5-10.11.18-MariaDB-0+deb12u1".
            var version = connection.ServerVersion ?? "";
            if (version.StartsWith("5.5.5-", StringComparison.Ordinal))
            {
                version = version.Substring(6);
            }
            var match = Regex.Match(version, @"^\d+\.\d+");
            return match.Success ? match.Value : DefaultManifestToken;
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            // The token is ignored and the one shared manifest serves every token, whereas the
            // library's provider builds its manifest from the token it is given.
            return manifest.Value;
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            switch (commandTree)
            {
                case DbQueryCommandTree query:
                    var sql = SqlGenerator.GenerateQuery(query);
                    var parameters = query.Parameters.Select(p => CreateParameter(p.Key, p.Value, null)).ToList();
                    return new MySqlCommandDefinition(sql, parameters);
                case DbModificationCommandTree modification:
                    var dml = DmlSqlGenerator.Generate(modification, out var dmlParameters);
                    return new MySqlCommandDefinition(dml, dmlParameters);
                // Function command trees, which stored procedure mapping produces, are refused
                // here, whereas the library's provider generates SQL for them.
                default:
                    throw new NotSupportedException(
                        "MariaDB provider: " + commandTree.CommandTreeKind + " command trees (e.g. stored procedure mapping) are not supported.");
            }
        }

        internal static MySqlParameter CreateParameter(string name, TypeUsage type, object value)
        {
            var parameter = new MySqlParameter
            {
                ParameterName = name,
                Direction = ParameterDirection.Input,
                Value = value ?? DBNull.Value,
            };
            var dbType = DbTypeOf(SqlGenerator.Kind(type));
            if (dbType != null)
            {
                parameter.DbType = dbType.Value;
            }
            return parameter;
        }

        private static DbType? DbTypeOf(PrimitiveTypeKind? kind)
        {
            switch (kind)
            {
                case PrimitiveTypeKind.Binary:
                    return DbType.Binary;
                case PrimitiveTypeKind.Boolean:
                    return DbType.Boolean;
                case PrimitiveTypeKind.Byte:
                    return DbType.Byte;
                case PrimitiveTypeKind.SByte:
                    return DbType.SByte;
                case PrimitiveTypeKind.Int16:
                    return DbType.Int16;
                case PrimitiveTypeKind.Int32:
                    return DbType.Int32;
                case PrimitiveTypeKind.Int64:
                    return DbType.Int64;
                case PrimitiveTypeKind.Decimal:
                    return DbType.Decimal;
                case PrimitiveTypeKind.Double:
                    return DbType.Double;
                case PrimitiveTypeKind.Single:
                    return DbType.Single;
                case PrimitiveTypeKind.String:
                    return DbType.String;
                case PrimitiveTypeKind.Guid:
                    return DbType.Guid;
                case PrimitiveTypeKind.DateTime:
                    return DbType.DateTime;
                case PrimitiveTypeKind.Time:
                    return DbType.Time;
                default:
                    return null;
            }
        }

        /// <summary>Holds the SQL and parameters of one command tree and makes a fresh MySqlCommand for each execution.</summary>
        private sealed class MySqlCommandDefinition : DbCommandDefinition
        {
            private readonly string sql;
            private readonly List<MySqlParameter> parameters;

            public MySqlCommandDefinition(string sql, List<MySqlParameter> parameters)
            {
                this.sql = sql;
                this.parameters = parameters;
            }

            public override DbCommand CreateCommand()
            {
                var command = new MySqlCommand(sql) { CommandType = CommandType.Text };
                foreach (var parameter in parameters)
                {
                    command.Parameters.Add(parameter.Clone());
                }
                return command;
            }
        }
    }
}
