/*
 * Reads survey-to-player map rows for a set of player ids from the AppContext that the unit of
 * work must be.
 */
using TelleRo.Cms.EF.Entities;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class PcSurveyPlayerMapRepository
        : BaseRepository<PcSurveyPlayerMap>
        , IPcSurveyPlayerMapRepository
    {
        private readonly AppContext _context;

        public PcSurveyPlayerMapRepository(IUnitOfWork uow)
            : base(uow)
        {
            _context = uow as AppContext;
            if (_context == null)
                throw new ArgumentNullException(nameof(_context));
        }

        public Task<List<PcSurveyPlayerMap>> GetByPlayerIdsAsync(Guid[] playerIds)
        {
            // Contains over the array becomes an IN filter; an empty array returns an empty list,
            // and nothing is saved here.
            return _context.PcSurveyPlayerMaps.Where(x => playerIds.Contains(x.PlayerId)).ToListAsync();
        }
    }
}
