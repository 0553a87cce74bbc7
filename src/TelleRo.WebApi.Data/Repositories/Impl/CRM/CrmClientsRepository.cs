/*
 * Reads and updates CRM client rows through the Entity Framework context held by the shared unit
 * of work, loading the linked client record for single and queryable lookups.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories.CRM;

namespace TelleRo.WebApi.Data.Repositories.Impl.CRM
{
    public class CrmClientsRepository : BaseRepository<crm_client>, ICrmClientsRepository
    {
        private readonly Cms.EF.Entities.AppContext _context;

        public CrmClientsRepository(IUnitOfWork uow)
            : base(uow)
        {
            _context = uow as Cms.EF.Entities.AppContext;
        }


        public Task<crm_client> GetClientAsync(int crmClientId)
        {
            // Yields null when no row has this Id.
            return _context.crm_clients
                .Where(c => c.Id == crmClientId)
                .Include(c => c.client)
                .FirstOrDefaultAsync();
        }

        public async Task<List<crm_client>> GetClientListByIdAsync(List<long> ids)
        {
            // The id list becomes an SQL IN filter, so an empty list gives an empty result.
            return await _context.crm_clients
                 .Where(x => ids.Contains(x.Id))
                 .ToListAsync();
        }

        public IQueryable<crm_client> GetClients()
        {
            return _context.crm_clients
                .Include(c => c.client);
        }

        

        public Task UpdateAsync(crm_client clientEntity)
        {
            UnitOfWork.Update(clientEntity);

            // Returned unawaited; callers must await it for the write to finish.
            return UnitOfWork.SaveChangesAsync();
        }
    }
}
