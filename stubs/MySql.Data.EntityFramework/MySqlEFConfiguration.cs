// Stand-in for MySQL's EF6 provider (package MySql.Data.EntityFramework), written for this project.
// The DbConfiguration a DbContext names with [DbConfigurationType] to use MariaDB / MySQL through MySql.Data.

using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    /// <summary>
    /// Registers MySql.Data and this provider under "MySql.Data.MySqlClient" without any app.config
    /// (there is none on .NET Core), so that a DbContext built from a plain connection string such as
    /// "Server=127.0.0.1;Port=3306;Database=db;Uid=user;Pwd=secret" opens a MySqlConnection.
    /// </summary>
    public class MySqlEFConfiguration : DbConfiguration
    {
        public MySqlEFConfiguration()
        {
            SetProviderFactory(MySqlProviderServices.ProviderInvariantName, MySqlClientFactory.Instance);
            SetProviderServices(MySqlProviderServices.ProviderInvariantName, MySqlProviderServices.Instance);
            SetProviderFactoryResolver(new MySqlProviderFactoryResolver());
            SetDefaultConnectionFactory(new MySqlConnectionFactory());
        }

        /// <summary>Finds the ADO.NET factory of a connection (EF asks for it to learn the provider's invariant name).</summary>
        private sealed class MySqlProviderFactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                if (connection is MySqlConnection)
                {
                    return MySqlClientFactory.Instance;
                }
                return DbProviderFactories.GetFactory(connection);
            }
        }
    }
}
