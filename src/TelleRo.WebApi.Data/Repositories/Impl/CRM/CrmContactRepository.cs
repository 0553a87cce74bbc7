/*
 * Reads CRM contacts and their lookup tables (department, employee status, employee type) through
 * the Entity Framework context held by the unit of work, and saves edited contacts back through
 * that unit of work. The lookup tables are returned as Id/Value pairs for list choices, while the
 * contact queries eagerly load those lookups alongside each contact.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories.CRM;
using Microsoft.Extensions.Logging;

namespace TelleRo.WebApi.Data.Repositories.Impl.CRM
{
    public class CrmContactRepository : BaseRepository<crm_contact>, ICrmContactsRepository
    {
        private readonly Cms.EF.Entities.AppContext _context;
        private readonly ILogger<CrmContactRepository> _logger;


        public CrmContactRepository(IUnitOfWork uow, ILogger<CrmContactRepository> logger)
            : base(uow)
        {
            _context = uow as Cms.EF.Entities.AppContext;
            _logger = logger;
            // Every SQL statement this context runs from now on is written to the debug log, not
            // only this repository's queries, because the context is shared through the unit of
            // work.
            _context.Database.Log = s => _logger.LogDebug(s);
        }

        public Task<crm_contact> GetContactAsync(long crmContactId)
        {
            // All related rows, including clients and players, load in one query; the result is
            // null when the Id is not found.
            return _context.crm_contacts
                .Where(c => c.Id == crmContactId)
                .Include(c => c.crm_contact_employee_status)
                .Include(c => c.crm_contact_department)
                .Include(c => c.crm_contact_employee_type)
                .Include(c => c.crm_clients)
                .Include(p => p.players)
                .FirstOrDefaultAsync();
        }

        public async Task<List<crm_contact>> GetContactListByIdAsync(List<long> ids)
        {
            // Only the contact rows load; none of their related records are included.
            return await _context.crm_contacts
                .Where(x => ids.Contains(x.Id))
                .ToListAsync();
        }

        public IQueryable<crm_contact> GetContacts()
        {
            // Left unexecuted so callers can filter or page in the database; clients and players
            // are not loaded here, unlike the single-contact lookup.
            var contacts = _context.crm_contacts

                .Include(s => s.crm_contact_employee_status)
                .Include(d => d.crm_contact_department)
                .Include(t => t.crm_contact_employee_type);


            return contacts;
        }

        public async Task<IEnumerable<KeyValuePair<int, string>>> GetDepartmentsAsync()
        {
            // The whole table loads first, and the pairs are then built in memory from Id and
            // Value.
            var departments = await _context.crm_contact_department.ToArrayAsync();

            return departments
                .Select(x => new KeyValuePair<int, string>(x.Id, x.Value));
        }

        public async Task<IEnumerable<KeyValuePair<int, string>>> GetEmployeeStatusesAsync()
        {
            var statuses = await _context.crm_contact_employee_status
                .ToArrayAsync();

            return statuses
                .Select(x => new KeyValuePair<int, string>(x.Id, x.Value));
        }

        public async Task<IEnumerable<KeyValuePair<int, string>>> GetEmployeeTypesAsync()
        {
            var types = await _context.crm_contact_employee_type
                .ToArrayAsync();

            return types
                .Select(x => new KeyValuePair<int, string>(x.Id, x.Value));
        }

        public Task UpdateAsync(crm_contact contactEntity)
        {
            UnitOfWork.Update(contactEntity);

            return UnitOfWork.SaveChangesAsync();
        }
    }
}
