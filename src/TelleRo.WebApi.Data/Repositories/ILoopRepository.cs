/*
 * Contract for corezoneloop rows that adds a lookup of loops by reel ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;

namespace TelleRo.WebApi.Data.Repositories
{
    public interface ILoopRepository : IRepository<corezoneloop>
    {
        Task<IEnumerable<corezoneloop>> GetLoopsAsync(IEnumerable<Guid> reelIds);
    }
}
