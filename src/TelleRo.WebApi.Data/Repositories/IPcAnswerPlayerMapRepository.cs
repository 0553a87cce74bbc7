/*
 * Extends the generic repository for player survey answers with one query that returns answer
 * results for a survey, given a user and survey id.
 */
using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.Surveys;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    public interface IPcAnswerPlayerMapRepository : IRepository<PcSurveyPlayerAnswer>
    {
        Task<List<PcSurveyAnswerResult>> GetSurveyResultsBySurveyIdAsync(IUser user, int surveyId);
    }
}
