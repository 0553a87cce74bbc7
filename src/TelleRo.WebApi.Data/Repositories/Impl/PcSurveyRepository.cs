/*
 * Stores and reads a client's surveys through the Entity Framework context taken from the unit of
 * work, using link tables to tie surveys to players and to answers. Reads turn survey rows into
 * PcSurveyModel objects; answers are added in a second query only when asked for. Most reads and
 * the delete are filtered by client id. Each write method saves its changes before it returns, so
 * every call is its own commit.
 */
using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.EF.Entities;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;
using TelleRo.WebApi.Data.Models.Surveys;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class PcSurveyRepository: BaseRepository<PcSurvey>, IPcSurveyRepository
    {       
        private readonly AppContext _context;

        /// <summary>
        /// The unit of work must be the AppContext itself; any other type gives null here, and the
        /// constructor throws ArgumentNullException.
        /// </summary>
        public PcSurveyRepository(IUnitOfWork uow) : base(uow)
        {
            _context = uow as AppContext;
            if (_context == null)
                throw new ArgumentNullException(nameof(_context));
        }
                
        public Task AddSurveyAsync(PcSurvey newSurvey, Guid clientId)
        {            
            newSurvey.ClientId = clientId;

            _context.PcSurveys.Add(newSurvey);

            return _context.SaveChangesAsync();
        }        

        public async Task<PcSurveyModel> GetByIdAsync(Guid clientId, int id, bool includeAnswers = false)
        {
            // Matching on both id and client means a survey that belongs to another client comes
            // back as null, the same as a missing one.
            return (await ToModelsAsync(_context.PcSurveys.Where(x => x.Id == id && x.ClientId == clientId), includeAnswers))
                .SingleOrDefault();
        }

        public Task<List<PcSurveyModel>> GetByPlayerIdAsync(Guid playerId, bool includeAnswers = false)
        {
            // Only the player id selects surveys here, with no client filter; surveys are reached
            // through the player link rows.
            return ToModelsAsync(_context.PcSurveyPlayerMaps
                .Where(map => map.PlayerId == playerId)
                .Join(_context.PcSurveys, map => map.PCSurveyId, survey => survey.Id, (map, survey) => survey), includeAnswers);
        }

        /// <summary>
        /// The first query loads the survey fields only. When answers are wanted, one more query
        /// loads the answer links for all loaded surveys at once and groups them in memory. For
        /// example, loaded surveys 3 and 5 give ids [3, 5], and each answer row carries the survey
        /// id it belongs to.
        /// </summary>
        private async Task<List<PcSurveyModel>> ToModelsAsync(IQueryable<PcSurvey> surveys, bool includeAnswers)
        {
            var models = await surveys
                .Select(survey => new PcSurveyModel { Id = survey.Id, Name = survey.Name, Text = survey.Text, UpdatedUtc = survey.UpdatedUtc })
                .ToListAsync();
            if (includeAnswers)
            {
                var ids = models.Select(x => x.Id).ToArray();
                var answers = await _context.PcSurveyPcSurveyAnswerMaps
                    .Where(map => ids.Contains(map.PCSurveyId))
                    .Join(_context.PcSurveyAnswers, map => map.PCSurveyAnswerId, answer => answer.Id, (map, answer) => new { map.PCSurveyId, answer })
                    .ToListAsync();
                // A survey with no answer links gets an empty list, not null.
                models.ForEach(model => model.Answers = answers.Where(x => x.PCSurveyId == model.Id).Select(x => x.answer).ToList());
            }
            return models;
        }

        public Task<List<PcSurveyModel>> GetListByUserAsync(IUser user)
        {
            return _context.PcSurveys.Where(survey => survey.ClientId == user.ClientId)
                .Select(survey => new PcSurveyModel
                        {
                            Id = survey.Id,
                            Name = survey.Name,
                            Text = survey.Text,
                            UpdatedUtc = survey.UpdatedUtc,
                        })
                        .ToListAsync();
        }

        public Task<Guid[]> GetPlayersForSurveyAsync(IUser user, int surveyId)
        {
            // The join to players keeps only the links whose player belongs to the user's client,
            // so player ids from other clients are left out.
            return _context.PcSurveyPlayerMaps
                .Join(_context.players, survey => survey.PlayerId, player => player.PlayerID, (survey, player) => new { survey, player })
                .Where(join => join.survey.PCSurveyId == surveyId && join.player.ClientID == user.ClientId)
                .Select(join => join.survey.PlayerId)
                .ToArrayAsync();
        }

        public async Task RemoveByIdAsync(int id, Guid clientId)
        {
            var survey = await _context.PcSurveys.SingleOrDefaultAsync(x => x.Id == id && x.ClientId == clientId);

            // A missing survey, or one owned by another client, is skipped without saving.
            if (survey != null)
            {
                _context.PcSurveys.Remove(survey);

                await _context.SaveChangesAsync();
            }
        }

        public Task SetPlayerAnswerAsync(int surveyId, int answerId, Guid playerId)
        {
            var newAnswer = new PcSurveyPlayerAnswer
            {
                PCSurveyAnswerId = answerId,
                PlayerId = playerId,
                PCSurveyId = surveyId,                                
            };

            _context.PcSurveyPlayerAnswers.Add(newAnswer);

            return _context.SaveChangesAsync();
        }

        /// <summary>
        /// Removals and additions are saved in a single SaveChanges. For example, playersToDelete
        /// [A] and playersToAdd [B] drop A's link to the survey and add B's. The delete query runs
        /// only when RemoveRange walks it.
        /// </summary>
        public Task UpdatePlayersAsync(int surveyId, Guid[] playersToAdd, Guid[] playersToDelete)
        {
            var mapsToDelete = _context.PcSurveyPlayerMaps
                        .Where(x => x.PCSurveyId == surveyId && playersToDelete.Contains(x.PlayerId));

            var playersToAddArray = playersToAdd
                .Select(x => new PcSurveyPlayerMap
                {
                    PCSurveyId = surveyId,
                    PlayerId = x,
                })
                .ToArray();

            _context.PcSurveyPlayerMaps.RemoveRange(mapsToDelete);

            _context.PcSurveyPlayerMaps.AddRange(playersToAddArray);

            return _context.SaveChangesAsync();
        }

        public async Task UpdateSurveyAsync(PcSurveyModel survey)
        {
            // The lookup uses only the id, with no client check. An unknown id throws
            // KeyNotFoundException.
            var entity = await _context.PcSurveys.SingleOrDefaultAsync(x => x.Id == survey.Id);
            if (entity == null)
            {
                throw new KeyNotFoundException($"Survey with id = {survey.Id} not found");
            }

            entity.Name = survey.Name;
            entity.Text = survey.Text;
            // The stored time is the current UTC time, not the UpdatedUtc value on the incoming
            // model.
            entity.UpdatedUtc = DateTime.UtcNow;

            await _context.SaveChangesAsync();
        }
    }
}
