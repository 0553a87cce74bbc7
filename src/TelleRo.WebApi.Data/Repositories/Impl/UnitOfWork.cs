/*
 * Provides the IUnitOfWork operations directly on the application's Entity Framework context, so
 * repositories that receive the unit of work share one change tracker. Generic add, attach, remove
 * and update calls forward to Set<T>() or Entry and only stage changes until SaveChanges or
 * SaveChangesAsync is called. Raw SQL runs through ExecuteAsync, which turns an anonymous object
 * or a dictionary into MySQL parameters.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using Microsoft.Extensions.Configuration;
using MySql.Data.MySqlClient;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    /// <summary>
    /// Inheriting from the context lets callers such as TagsRepository cast the IUnitOfWork back to
    /// the context.
    /// </summary>
    public class UnitOfWork : TelleRo.Cms.EF.Entities.AppContext, IUnitOfWork
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnitOfWork"/> class using database connection string.
        /// </summary>
        public UnitOfWork()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitOfWork"/> class.
        /// </summary>
        /// <param name="configuration">The configuration from which the database connection string can be resolved.</param>
        public UnitOfWork(Microsoft.Extensions.Configuration.IConfiguration configuration) : base(configuration.GetValue<string>("ConnectionString"))
        {
        }

        /// <inheritdoc />
        public T Add<T>(T item) where T : class
        {
            return Set<T>().Add(item);
        }

        /// <inheritdoc />
        public void AddRange<T>(IEnumerable<T> items) where T : class
        {
            Set<T>().AddRange(items);
        }

        /// <inheritdoc />
        public T Attach<T>(T item) where T : class
        {
            return Set<T>().Attach(item);
        }

        /// <inheritdoc />
        public Task<int> ExecuteAsync(string sql, object args = null)
        {
            // With no arguments, the SQL runs as is without parameters.
            if (args == null)
            {
                return Database.ExecuteSqlCommandAsync(sql);
            }

            // Each public property becomes one parameter named with an "@" prefix, for example new
            // { id = 5 } becomes @id with the value 5, which must match a placeholder in sql.
            var parameters = args.GetType().GetProperties().Select(a => new MySqlParameter { ParameterName = "@" + a.Name, Value = a.GetValue(args) } as object).ToArray();
            return Database.ExecuteSqlCommandAsync(sql, parameters);
        }

        /// <inheritdoc />
        public Task<int> ExecuteAsync(string sql, IDictionary<string, object> args = null)
        {
            if (args == null)
            {
                return Database.ExecuteSqlCommandAsync(sql);
            }

            // Each dictionary key becomes a parameter name with "@" added, so keys are given
            // without the prefix.
            var parameters = args.AsEnumerable().Select(a => new MySqlParameter { ParameterName = "@" + a.Key, Value = a.Value } as object).ToArray();
            return Database.ExecuteSqlCommandAsync(sql, parameters);
        }

        /// <inheritdoc />
        public Task<T> FindAsync<T>(params object[] ids) where T : class
        {
            return Set<T>().FindAsync(ids);
        }

        /// <inheritdoc />
        public IQueryable<T> Get<T>()  where T : class
        {
            return Set<T>();
        }

        /// <inheritdoc />
        public void Remove<T>(T item) where T : class
        {
            Set<T>().Remove(item);
        }

        /// <inheritdoc />
        public void RemoveRange<T>(IEnumerable<T> items) where T : class
        {
            Set<T>().RemoveRange(items);
        }

        /// <inheritdoc />
        public void RemoveRange<T>(Expression<Func<T, bool>> condition) where T : class
        {
            // The rows matching the condition are loaded into the context and marked deleted; they
            // are removed from the database only on save.
            Set<T>().RemoveRange(Set<T>().Where(condition));
        }

        /// <inheritdoc />
        void IUnitOfWork.SaveChanges()
        {
            // Explicit implementation because the interface method returns void; the affected row
            // count from the base call is discarded.
            base.SaveChanges();
        }

        /// <inheritdoc />
        Task IUnitOfWork.SaveChangesAsync()
        {
            return base.SaveChangesAsync();
        }

        /// <inheritdoc />
        public void Update<T>(T item) where T : class
        {
            var entry = Entry(item);

            // Setting Modified attaches a detached entity and marks all of its properties as
            // changed, so every column is written on the next save.
            entry.State = EntityState.Modified;
        }

        /// <summary>
        /// Disposes the current context instance.
        /// </summary>
        /// <param name="disposing">A value indicating whether managed objects should be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // Delegates directly to the context's own disposal.
            base.Dispose(disposing);
        }
    }
}
