/*
 * Client repository whose constructor requires the unit of work to be an AppContext, keeps it as
 * _context, and throws ArgumentNullException otherwise.
 */
using TelleRo.Cms.EF.Entities;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class ClientsRepository : BaseRepository<Client>, IClientsRepository
    {
        private readonly AppContext _context;

        public ClientsRepository(IUnitOfWork uow) : base(uow)
        {
            _context = uow as AppContext;

            if (_context == null)
            {
                throw new System.ArgumentNullException(nameof(_context));
            }
        }
    }
}
