// Stand-in for MySQL's EF6 provider (package MySql.Data.EntityFramework), written for this project.
// The connection factory EF uses when a DbContext is given a connection string or a database name.

using System.Data.Common;
using System.Data.Entity.Infrastructure;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    public sealed class MySqlConnectionFactory : IDbConnectionFactory
    {
        public MySqlConnectionFactory()
            : this("")
        {
        }

        /// <param name="baseConnectionString">Used, with Database set, when EF passes a database name instead of a connection string.</param>
        public MySqlConnectionFactory(string baseConnectionString)
        {
            BaseConnectionString = baseConnectionString;
        }

        public string BaseConnectionString { get; }

        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            if (nameOrConnectionString.Contains('='))
            {
                return new MySqlConnection(nameOrConnectionString);
            }
            var builder = new MySqlConnectionStringBuilder(BaseConnectionString) { Database = nameOrConnectionString };
            return new MySqlConnection(builder.ConnectionString);
        }
    }
}
