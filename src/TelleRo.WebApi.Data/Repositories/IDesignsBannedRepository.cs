/*
 * Contract for designsbanned rows keyed by a urn string and a player id. It offers single and
 * batch add, an except-player add, lookup and batch removal.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;

namespace TelleRo.WebApi.Data.Repositories
{
    public interface IDesignsBannedRepository : IRepository<designsbanned>
    {
        Task AddAsync(string urn, Guid playerId);

        Task AddAsync(string urn, Guid[] playerIds);

        Task AddExpceptPlayerAsync(string urn, Guid playerId);

        designsbanned Get(string urn, Guid playerId);

        IEnumerable<designsbanned> GetBans(string urn, Guid[] playerIds);

        Task RemoveAsync(string urn, Guid[] playerIds);
    }
}
