using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using TelleRo.WebApi.Data.Repositories.Impl;

namespace TelleRo.WebApi.Data.Tests
{
    /// <summary>
    /// Builds the data layer as a caller does: configuration (key ConnectionString, from the environment,
    /// else the local database of scripts/db.sh) and a new UnitOfWork.
    /// </summary>
    public static class Db
    {
        public const string LocalConnectionString = "Server=127.0.0.1;Port=3306;Database=tellero;Uid=tellero;Pwd=tellero";

        /// <summary>
        /// Environment variables are added last, so a ConnectionString set there overrides the
        /// local default.
        /// </summary>
        public static readonly IConfiguration Configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string> { ["ConnectionString"] = LocalConnectionString })
            .AddEnvironmentVariables()
            .Build();

        /// <summary>
        /// Each call gives a fresh context, so reads in a new unit of work come from the database,
        /// not from tracked entities.
        /// </summary>
        public static UnitOfWork NewUnitOfWork()
        {
            return new UnitOfWork(Configuration);
        }
    }
}
