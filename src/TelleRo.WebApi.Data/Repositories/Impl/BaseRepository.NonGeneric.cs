/*
 * Base for repositories. It stores a unit of work, throws ArgumentNullException when given null,
 * and gives derived classes its Get<T> queryable for any entity class.
 */
using System;
using System.Linq;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class BaseRepository
    {
        public BaseRepository(IUnitOfWork uow)
        {
            if (uow == null) throw new ArgumentNullException(nameof(uow));
            UnitOfWork = uow;
        }

        protected IUnitOfWork UnitOfWork { get; }

        protected IQueryable<T> GetRepositoryQueryable<T>() where T : class
        {
            return UnitOfWork.Get<T>();
        }
    }
}
