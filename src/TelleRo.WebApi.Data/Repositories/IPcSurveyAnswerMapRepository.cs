using TelleRo.Cms.EF.Entities;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides methods to access survey to answers mapping.
    /// </summary>
    public interface IPcSurveyAnswerMapRepository : IRepository<PcSurveyPcSurveyAnswerMap>
    {
        /// <summary>
        /// Assign or remove answers to/from the survey asynchronously.
        /// </summary>
        /// <param name="id">
        /// Survey id.
        /// </param>
        /// <param name="answers">
        /// List of answers to assign.
        /// Answers that were assigned to the survey but not present in this list will be removed from the survey.
        /// </param>
        Task AssignAnswersAsync(int id, int[] answers);
    }
}
