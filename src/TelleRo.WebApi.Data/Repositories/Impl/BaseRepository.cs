using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories.Impl {
    /// <summary>
    /// Base class for all Repositories.
    /// </summary>
    /// <typeparam name="T">The Entity type for the repository.</typeparam>
    public class BaseRepository<T> : BaseRepository, IRepository<T>, IQueryable<T> where T : class {
        /// <summary>
        /// Each IQueryable member asks the unit of work for a fresh query, so the repository itself
        /// can be used as a LINQ source.
        /// </summary>
        public BaseRepository(IUnitOfWork uow) : base(uow) { }

        /// <summary>
        /// Gets the Element type of the IQueryable collection.
        /// </summary>
        Type IQueryable.ElementType  => GetRepositoryQueryable<T>().ElementType;

        /// <summary>
        /// Gets the Expression of the IQueryable collection.
        /// </summary>
        Expression IQueryable.Expression => GetRepositoryQueryable<T>().Expression;

        /// <summary>
        /// Gets the IQueryable Provider.
        /// </summary>
        IQueryProvider IQueryable.Provider => GetRepositoryQueryable<T>().Provider;

        /// <summary>
        /// Adds a new Entity instance to the underlying context.
        /// </summary>
        /// <param name="item">The Entity instance to add.</param>
        /// <returns>A Task representing the Async operation.</returns>
        public virtual Task AddAsync(T item) {
            UnitOfWork.Add(item);

            // The item is persisted once this task completes; AddRange below only stages items
            // without saving.
            return UnitOfWork.SaveChangesAsync();
        }

        /// <summary>
        /// Adds a vector (values enumerable) to the Repository.
        /// </summary>
        /// <param name="items">The values that are to be added to the Repository.</param>
        public virtual void AddRange(IEnumerable<T> items) {
            // Only stages the items; nothing reaches the database until a later SaveChangesAsync
            // on the same unit of work.
            UnitOfWork.AddRange(items);
        }

        /// <summary>
        /// Adds a vector (values enumerable) to the Repository.
        /// </summary>
        /// <param name="items">The values that are to be added to the Repository.</param>
        public virtual Task AddRangeAsync(IEnumerable<T> items) {
            UnitOfWork.AddRange(items);

            return UnitOfWork.SaveChangesAsync();
        }

        /// <summary>
        /// Modify a saved entity in the underlying context by using the entity unique id.
        /// </summary>
        /// <param name="updateMethod">Method that modifies the Entity instance that has been async retrieved by the id.</param>
        /// <param name="id">Unique Id of the Entity instance in the database.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public async Task<bool> ChangeAsync(Action<T> updateMethod, params object[] id) {
            // A key is required; without one there is no entity to look up.
            if (id == null || id.Length < 1) {
                throw new ArgumentOutOfRangeException(nameof(id));
            }

            T entity = await FindAsync(id);

            // If the item couldn't be found, notify the caller and return.
            if (entity == null) {
                // When no entity matches, updateMethod is never called and nothing is saved.
                return false;
            }

            // Perform the Update.
            updateMethod(entity);
            // Save changes.
            await UnitOfWork.SaveChangesAsync();

            return true;
        }

        /// <summary>
        /// Finds an Entity asynchronously with the id in the underlying context.
        /// </summary>
        /// <param name="id">The unique id of the Entity instance to find.</param>
        /// <returns>A Task representing the Async operation.</returns>
        public Task<T> FindAsync(params object[] id) {
            return FindCoreAsync(id);
        }

        /// <summary>
        /// Gets an enumerator for the IQueryable collection.
        /// </summary>
        /// <returns>enumerator for the IQueryable collection.</returns>
        public IEnumerator<T> GetEnumerator() {
            return GetRepositoryQueryable<T>().GetEnumerator();
        }

        /// <summary>
        /// Gets an enumerator for the IQueryable collection.
        /// </summary>
        /// <returns>enumerator for the IQueryable collection.</returns>
        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
        /// Removes an Entity asynchronously in the underlying context.
        /// </summary>
        /// <param name="item">The Entity instance to remove.</param>
        /// <returns>A Task representing the Async operation.</returns>
        public Task RemoveAsync(T item) {
            UnitOfWork.Remove(item);

            return UnitOfWork.SaveChangesAsync();
        }

        /// <summary>
        /// Removes a vector (values enumerable) from the Repository.
        /// </summary>
        /// <param name="items">The values to remove from the Repository.</param>
        /// <returns>A Task representing the Async operation.</returns>
        public Task RemoveRangeAsync(IEnumerable<T> items) {
            UnitOfWork.RemoveRange(items);

            return UnitOfWork.SaveChangesAsync();
        }

        /// <summary>
        /// Removes a vector (values enumerable) from the Repository.
        /// </summary>
        /// <param name="condition">The criteria expression to finding the values to remove from the Repository.</param>
        /// <returns>A Task representing the Async operation.</returns>
        public Task RemoveRangeAsync(Expression<Func<T, bool>> condition) {
            // The unit of work selects the rows matching the predicate; the save that follows
            // applies the deletes.
            UnitOfWork.RemoveRange(condition);

            return UnitOfWork.SaveChangesAsync();
        }

        /// <summary>
        /// Build the IQueryable for the T parameterized BaseRepository.
        /// </summary>
        /// <returns>An IQueryable with the generic parameter specified in the BaseRepository base class generic parameter.</returns>
        protected IQueryable<T> GetRepositoryQueryable() {
            return GetRepositoryQueryable<T>();
        }

        /// <summary>
        /// Overridable lookup; BundleRepository replaces it with a query on BundleID.
        /// </summary>
        protected virtual Task<T> FindCoreAsync(params object[] id) {
            return UnitOfWork.FindAsync<T>(id);
        }

        protected TValue GetId<TValue>(params object[] id) {
            // Only single-key entities are supported: an empty or composite key array is rejected.
            // Example: GetId<Guid>(new object[] { id }) returns id, and the cast throws if the key
            // is not a TValue.
            if (id.Length != 1) {
                throw new ArgumentOutOfRangeException(nameof(id));
            }

            return (TValue)id[0];
        }
    }
}
