/*
 * Builds zone loop entities in memory and loads stored loops whose ZoneLoopID is in a given set of
 * ids, using the shared unit of work's queryable.
 */
using TelleRo.Cms.EF.Entities;

using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class LoopRepository : BaseRepository<corezoneloop>, ILoopRepository
    {
        private readonly ILogger<LoopRepository> _log;

        public LoopRepository(IUnitOfWork uow, ILogger<LoopRepository> logger) : base(uow)
        {
            _log = logger;
        }

        /// <summary>
        /// Static factory with no database access; the caller must add the result to a context, and
        /// reelRecordId becomes ZoneLoopID while zoneReelId becomes ZoneID.
        /// </summary>
        public static corezoneloop CreateZoneLoop(Guid zoneReelId, Guid reelRecordId, long reelStart, long reelEnd, int durationSeconds)
        {
            return new corezoneloop
            {
                ZoneID = zoneReelId,
                ZoneLoopID = reelRecordId,
                FixedSpots = true,
                Overbookable = false,
                Start = reelStart,
                End = reelEnd,
                LengthS = durationSeconds
            };
        }

        public async Task<IEnumerable<corezoneloop>> GetLoopsAsync(IEnumerable<Guid> reelIds)
        {
            var reels = reelIds.ToArray();
            // The ids are copied to an array once so the Contains filter can be turned into an IN
            // list by the query provider.
            return await GetRepositoryQueryable<corezoneloop>().Where(z => reels.Contains(z.ZoneLoopID)).ToListAsync();
        }
    }
}
