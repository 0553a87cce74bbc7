/*
 * Repository contract for Client entities that declares nothing beyond IRepository<Client>.
 */
using TelleRo.Cms.EF.Entities;

namespace TelleRo.WebApi.Data.Repositories
{
    public interface IClientsRepository : IRepository<Client>
    {
    }
}
