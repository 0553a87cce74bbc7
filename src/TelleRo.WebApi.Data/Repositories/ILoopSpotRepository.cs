/*
 * Contract for corezoneloopspot rows; its lookup takes a list of nullable reel ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;

namespace TelleRo.WebApi.Data.Repositories
{
    public interface ILoopSpotRepository : IRepository<corezoneloopspot>
    {
        Task<IEnumerable<corezoneloopspot>> GetSpotsAsync(List<Guid?> reelIds);
    }
}
