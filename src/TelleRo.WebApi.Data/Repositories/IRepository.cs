using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides methods to access the repository.
    /// </summary>
    /// <typeparam name="T">
    /// Object type stored in the repository.
    /// </typeparam>
    public interface IRepository<T>
        where T : class
    {
        /// <summary>
        /// Adds the item to the repository.
        /// </summary>
        /// <param name="item">Item to add.</param>
        Task AddAsync(T item);

        /// <summary>
        /// Adds the specified items to the repository.
        /// </summary>
        /// <param name="items">Items to add.</param>
        void AddRange(IEnumerable<T> items);

        /// <summary>
        /// Adds the specified items to the repository asynchronously.
        /// </summary>
        /// <param name="items">Items to add.</param>
        Task AddRangeAsync(IEnumerable<T> items);

        /// <summary>
        /// Changes the item asynchronously.
        /// </summary>
        /// <param name="updateMethod">
        /// Method to update the item.
        /// </param>
        /// <param name="id">
        /// Item primary key.
        /// </param>
        /// <returns>
        /// Returns <c>true</c> if the item exists and it's been updated;
        /// <c>false</c> if the item was not found.
        /// </returns>
        Task<bool> ChangeAsync(System.Action<T> updateMethod, params object[] id);

        /// <summary>
        /// Finds the item by its primary key value asynchronously.
        /// </summary>
        /// <param name="id">
        /// Item identifier.
        /// </param>
        /// <returns>
        /// Found item instance or <c>Null</c>.
        /// </returns>
        Task<T> FindAsync(params object[] id);

        /// <summary>
        /// Removes the item from the repository asynchronously.
        /// </summary>
        /// <param name="item">Item to remove.</param>
        Task RemoveAsync(T item);

        /// <summary>
        /// Removes items from the repository asynchronously.
        /// </summary>
        /// <param name="items">Items to remove.</param>
        Task RemoveRangeAsync(IEnumerable<T> items);

        /// <summary>
        /// Removes items from the repository asynchronously.
        /// </summary>
        /// <param name="condition">Condition to find items to remove.</param>
        Task RemoveRangeAsync(Expression<System.Func<T, bool>> condition);
    }
}
