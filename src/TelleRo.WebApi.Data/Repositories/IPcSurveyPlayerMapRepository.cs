/*
 * Adds to the generic survey-to-player map repository a lookup that returns the map rows for a set
 * of player ids.
 */
using TelleRo.Cms.EF.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    public interface IPcSurveyPlayerMapRepository : IRepository<PcSurveyPlayerMap>
    {
        Task<List<PcSurveyPlayerMap>> GetByPlayerIdsAsync(System.Guid[] playersToDelete);
    }
}
