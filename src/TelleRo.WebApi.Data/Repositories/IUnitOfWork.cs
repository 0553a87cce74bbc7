using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides set of methods to get db requests.
    /// </summary>
    public interface IUnitOfWork : IDisposable
    {
        /// <summary>
        /// Adds entity to db updates.
        /// </summary>
        T Add<T>(T item)
            where T : class;

        /// <summary>
        /// Adds range of entities to db updates.
        /// </summary>
        void AddRange<T>(IEnumerable<T> items)
            where T : class;

        /// <summary>
        /// Attaches entity to db updates.
        /// </summary>
        T Attach<T>(T item)
            where T : class;

        /// <summary>
        /// Executes the SQL query.
        /// </summary>
        /// <param name="sql">Sql query.</param>
        /// <param name="args">Optional sql parameters.</param>
        Task<int> ExecuteAsync(string sql, object args = null);

        /// <summary>
        /// Executes the SQL query.
        /// </summary>
        /// <param name="sql">Sql query.</param>
        /// <param name="args">Optional sql parameters.</param>
        Task<int> ExecuteAsync(string sql, IDictionary<string, object> args = null);

        /// <summary>
        /// Finds entity by primary key values.
        /// </summary>
        Task<T> FindAsync<T>(params object[] ids)
            where T : class;

        /// <summary>
        /// Returns queryable set of all entities.
        /// </summary>
        IQueryable<T> Get<T>()
            where T : class;

        /// <summary>
        /// Removes entity from db.
        /// </summary>
        void Remove<T>(T item)
            where T : class;

        /// <summary>
        /// Removes range of entities from db.
        /// </summary>
        void RemoveRange<T>(IEnumerable<T> items)
            where T : class;

        /// <summary>
        /// Removes range of entities from db if they meet the expression condition.
        /// </summary>
        void RemoveRange<T>(Expression<Func<T, bool>> condition)
            where T : class;

        /// <summary>
        /// Saves current db updates in synchronous manner.
        /// </summary>
        void SaveChanges();

        /// <summary>
        /// Saves current db updates in asynchronous manner.
        /// </summary>
        Task SaveChangesAsync();

        /// <summary>
        /// Sets db entry state to modified.
        /// </summary>
        void Update<T>(T item)
            where T : class;
    }
}
