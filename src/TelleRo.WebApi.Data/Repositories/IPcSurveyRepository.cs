using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.Surveys;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides methods to access surveys.
    /// </summary>
    public interface IPcSurveyRepository : IRepository<PcSurvey>
    {
        /// <summary>
        /// Adds new survey to the database.
        /// </summary>
        /// <param name="newSurvey">
        /// Survey to add.
        /// </param>
        /// <param name="clientId">
        /// Client unique identifier.
        /// </param>
        Task AddSurveyAsync(PcSurvey newSurvey, Guid clientId);

        /// <summary>
        /// Gets survey by id asynchronously
        /// </summary>
        /// <param name="clientId">
        /// Client unique identifier.
        /// </param>
        /// <param name="id">
        /// Survey id.
        /// </param>
        /// <param name="includeAnswers">
        /// Whether to include survey answers in the result.
        /// </param>
        Task<PcSurveyModel> GetByIdAsync(Guid clientId, int id, bool includeAnswers = false);

        /// <summary>
        /// Gets player surveys list.
        /// </summary>
        /// <param name="playerId">
        /// Player id.
        /// </param>
        /// <param name="includeAnswers">
        /// Whether to include answers or not.
        /// </param>
        Task<List<PcSurveyModel>> GetByPlayerIdAsync(Guid playerId, bool includeAnswers = false);

        /// <summary>
        /// Gets surveys of the user asynchronously.
        /// </summary>
        /// <param name="user">
        /// User to get surveys for.
        /// </param>
        Task<List<PcSurveyModel>> GetListByUserAsync(IUser user);

        /// <summary>
        /// Gets players to show the survey asynchronously.
        /// </summary>
        /// <param name="user">
        /// User to grant access.
        /// </param>
        /// <param name="surveyId">
        /// Id of the survey to get players list for.
        /// </param>
        Task<Guid[]> GetPlayersForSurveyAsync(IUser user, int surveyId);

        /// <summary>
        /// Remove survey from the repository.
        /// </summary>
        /// <param name="id">
        /// Id of the survey to remove.
        /// </param>
        /// <param name="clientId">
        /// Target client unique identifier.
        /// </param>
        Task RemoveByIdAsync(int id, Guid clientId);

        /// <summary>
        /// Saves survey answers for the player to the database.
        /// </summary>
        /// <param name="surveyId">
        /// Survey id.
        /// </param>
        /// <param name="answerId">
        /// Identifier of the answer the player has selected.
        /// </param>
        /// <param name="playerId">
        /// Player id to set the answer for.
        /// </param>
        Task SetPlayerAnswerAsync(int surveyId, int answerId, Guid playerId);

        /// <summary>
        /// Updates participating players list of the survey.
        /// </summary>
        /// <param name="surveyId">
        /// Survey id.
        /// </param>
        /// <param name="playersToAdd">
        /// Players to add to the survey.
        /// </param>
        /// <param name="playersToDelete">
        /// Players to delete from the survey.
        /// </param>
        Task UpdatePlayersAsync(int surveyId, Guid[] playersToAdd, Guid[] playersToDelete);

        /// <summary>
        /// Updates survey data.
        /// </summary>
        /// <param name="survey">
        /// Survey to update.
        /// </param>
        Task UpdateSurveyAsync(PcSurveyModel survey);
    }
}
