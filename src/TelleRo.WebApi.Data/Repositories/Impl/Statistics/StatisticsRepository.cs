/*
 * Provides traffic counter access through the unit of work, which must be an Entity Framework
 * application context.
 */
using TelleRo.Cms.EF.Entities.Statistics;
using System;

namespace TelleRo.WebApi.Data.Repositories.Impl.Statistics
{
    public class StatisticsRepository : BaseRepository<PlayerTrafficCounterEntity>
    {
        private readonly Cms.EF.Entities.AppContext _context;

        public StatisticsRepository(IUnitOfWork uow)
            : base(uow)
        {
            _context = uow as Cms.EF.Entities.AppContext;

            // Thrown also when uow is not an application context.
            if (_context == null)
                throw new ArgumentNullException(nameof(uow));
        }
    }
}
