/*
 * Declares the data-access contract for crm_contact entities: lookups by long id, by id list or as
 * a composable IQueryable, an asynchronous update, and three lookups returning int-keyed string
 * pairs for departments, employee statuses and types.
 */
using TelleRo.Cms.EF.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories.CRM
{
    public interface ICrmContactsRepository: IRepository<crm_contact>
    {
        Task<crm_contact> GetContactAsync(long crmContactId);
        Task<List<crm_contact>> GetContactListByIdAsync(List<long> ids);
        IQueryable<crm_contact> GetContacts();

        Task<IEnumerable<KeyValuePair<int, string>>> GetDepartmentsAsync();

        Task<IEnumerable<KeyValuePair<int, string>>> GetEmployeeStatusesAsync();

        Task<IEnumerable<KeyValuePair<int, string>>> GetEmployeeTypesAsync();

        Task UpdateAsync(crm_contact contactEntity);
    }
}
