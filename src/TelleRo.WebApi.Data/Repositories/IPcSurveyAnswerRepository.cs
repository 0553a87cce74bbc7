using TelleRo.Cms.EF.Entities;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides methods to access survey answers.
    /// </summary>
    public interface IPcSurveyAnswerRepository : IRepository<PcSurveyAnswer>
    {
        /// <summary>
        /// Updates survey answers text.
        /// </summary>
        /// <param name="surveyId">
        /// Survey id.
        /// </param>
        /// <param name="changedAnswers">
        /// List of answers to update.
        /// </param>
        Task UpdateAnswersAsync(int surveyId, PcSurveyAnswer[] changedAnswers);
    }
}
