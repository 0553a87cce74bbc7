/*
 * Declares the data-access contract for crm_client entities: the generic IRepository members plus
 * single, batch and queryable lookups and an asynchronous update.
 */
using TelleRo.Cms.EF.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories.CRM
{
    public interface ICrmClientsRepository: IRepository<crm_client>
    {
        Task<crm_client> GetClientAsync(int crmClientId);
        Task<List<crm_client>> GetClientListByIdAsync(List<long> ids);
        IQueryable<crm_client> GetClients();
        Task UpdateAsync(crm_client clientEntity);
    }
}
