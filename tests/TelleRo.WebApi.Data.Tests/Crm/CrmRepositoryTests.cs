/*
 * Tests the CRM client and contact repositories: adding, reading with related rows, listing,
 * lookup tables and updates. Four units of work run in turn. They seed the rows, read them, update
 * with new entity objects that carry existing ids, and read again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories.CRM;
using TelleRo.WebApi.Data.Repositories.Impl.CRM;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Crm
{
    public class CrmRepositoryTests
    {
        [Fact]
        public async Task CrmClientsContactsAndLookUps()
        {
            var clients = new[] { "one", "two" }.Select(x => new Client { ClientId = Guid.NewGuid(), Name = x }).ToArray();
            // One crm_client per client, linked by ClientId.
            var crmClients = clients.Select(x => new crm_client { ClientId = x.ClientId }).ToArray();
            var department = new[] { new crm_contact_department { Value = "sales" }, new crm_contact_department { Value = "it" } };
            var status = new crm_contact_employee_status { Value = "active" };
            var type = new crm_contact_employee_type { Value = "staff" };
            var player = new player { PlayerID = Guid.NewGuid(), ClientID = clients[0].ClientId, Name = "shop" };
            crm_contact[] contacts;
            using (var uow = Db.NewUnitOfWork())
            {
                uow.Clients.AddRange(clients);
                uow.players.Add(player);
                uow.crm_contact_department.AddRange(department);
                uow.crm_contact_employee_status.Add(status);
                uow.crm_contact_employee_type.Add(type);
                await new CrmClientsRepository(uow).AddRangeAsync(crmClients);
                // The contacts are built after the crm-client add, so crmClients[0].Id and the
                // lookup ids are read after that call has run.
                contacts = new[]
                {
                    new crm_contact { CrmClientId = crmClients[0].Id, DepartmentId = department[0].Id, EmployeeStatusId = status.Id, EmployeeTypeId = type.Id, PlayerId = player.PlayerID },
                    new crm_contact { CrmClientId = crmClients[1].Id }
                };
                await new CrmContactRepository(uow, NullLogger<CrmContactRepository>.Instance).AddRangeAsync(contacts);
            }

            using (var uow = Db.NewUnitOfWork())
            {
                ICrmClientsRepository crmClientsRepository = new CrmClientsRepository(uow);
                // The crm client comes back with its Client loaded, so Name can be read; -1
                // matches no row and gives null.
                Assert.Equal("one", (await crmClientsRepository.GetClientAsync(crmClients[0].Id)).client.Name);
                Assert.Null(await crmClientsRepository.GetClientAsync(-1));
                // GetClientListByIdAsync takes long ids, so the int ids are widened.
                var ids = crmClients.Select(x => (long)x.Id).ToList();
                Assert.Equal(2, (await crmClientsRepository.GetClientListByIdAsync(ids)).Count);
                var listed = crmClientsRepository.GetClients().Where(x => ids.Contains(x.Id)).OrderBy(x => x.Id).ToList();
                Assert.Equal(new[] { "one", "two" }, listed.Select(x => x.client.Name));

                ICrmContactsRepository contactsRepository = new CrmContactRepository(uow, NullLogger<CrmContactRepository>.Instance);
                var contact = await contactsRepository.GetContactAsync(contacts[0].Id);
                // The contact comes back with its department, status, type, crm client and player
                // loaded.
                Assert.Equal(("sales", "active", "staff", crmClients[0].Id, "shop"), (contact.crm_contact_department.Value,
                    contact.crm_contact_employee_status.Value, contact.crm_contact_employee_type.Value, contact.crm_clients.Id, contact.players.Name));
                Assert.Null(await contactsRepository.GetContactAsync(-1));
                var contactIds = contacts.Select(x => x.Id).ToList();
                Assert.Equal(2, (await contactsRepository.GetContactListByIdAsync(contactIds)).Count);
                // The second contact has no DepartmentId, so its department is null.
                Assert.Null(contactsRepository.GetContacts().Where(x => contactIds.Contains(x.Id)).OrderBy(x => x.Id).ToList()[1].crm_contact_department);

                // Lookup tables come back as id-to-value pairs.
                Assert.Contains(new KeyValuePair<int, string>(department[1].Id, "it"), await contactsRepository.GetDepartmentsAsync());
                Assert.Contains(new KeyValuePair<int, string>(status.Id, "active"), await contactsRepository.GetEmployeeStatusesAsync());
                Assert.Contains(new KeyValuePair<int, string>(type.Id, "staff"), await contactsRepository.GetEmployeeTypesAsync());
            }

            using (var uow = Db.NewUnitOfWork())
            {
                // Points the second crm client at client one and gives the second contact the "it"
                // department, using new objects with existing ids.
                await new CrmClientsRepository(uow).UpdateAsync(new crm_client { Id = crmClients[1].Id, ClientId = clients[0].ClientId });
                await new CrmContactRepository(uow, NullLogger<CrmContactRepository>.Instance)
                    .UpdateAsync(new crm_contact { Id = contacts[1].Id, CrmClientId = crmClients[1].Id, DepartmentId = department[1].Id });
            }

            using (var uow = Db.NewUnitOfWork())
            {
                // Read through a new unit of work, the second crm client now resolves to client
                // "one".
                Assert.Equal("one", (await new CrmClientsRepository(uow).GetClientAsync(crmClients[1].Id)).client.Name);
                var contact = await new CrmContactRepository(uow, NullLogger<CrmContactRepository>.Instance).GetContactAsync(contacts[1].Id);
                Assert.Equal(("it", crmClients[1].Id), (contact.crm_contact_department.Value, contact.crm_clients.Id));
            }
        }
    }
}
