/*
 * Reports per-answer vote counts for a survey, limited to players of the calling user's client.
 * One query groups player answers into a count per answer id; a second lists the answers mapped to
 * the survey; the two are combined in memory.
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
    public class PcAnswerPlayerMapRepository
        : BaseRepository<PcSurveyPlayerAnswer>
        , IPcAnswerPlayerMapRepository
    {
        private readonly AppContext _context;

        public PcAnswerPlayerMapRepository(IUnitOfWork uow)
            : base(uow)
        {
            _context = uow as AppContext;
            if (_context == null)
                throw new ArgumentNullException(nameof(_context));
        }

        public async Task<List<PcSurveyAnswerResult>> GetSurveyResultsBySurveyIdAsync(IUser user, int surveyId)
        {
            // Joining players keeps only answers from players whose ClientID equals the user's,
            // and the grouped counts come back as a dictionary keyed by answer id.
            var counts = await _context.PcSurveyPlayerAnswers
                .Where(x => x.PCSurveyId == surveyId)
                .Join(_context.players, x => x.PlayerId, player => player.PlayerID, (x, player) => new { x, player })
                .Where(h => h.player.ClientID == user.ClientId)
                .GroupBy(h => h.x.PCSurveyAnswerId)
                .Select(g => new { g.Key, Count = g.Count() })
                .ToDictionaryAsync(g => g.Key, g => g.Count);

            var answers = await _context.PcSurveyPcSurveyAnswerMaps
                .Where(map => map.PCSurveyId == surveyId)
                .Join(_context.PcSurveyAnswers, map => map.PCSurveyAnswerId, answer => answer.Id, (map, answer) => answer)
                .ToListAsync();

            // Every answer mapped to the survey is returned, with 0 when no counted vote exists;
            // counts for answer ids not mapped to the survey are dropped.
            return answers
                .Select(answer => new PcSurveyAnswerResult { AnswerId = answer.Id, Name = answer.Name, Count = counts.TryGetValue(answer.Id, out var count) ? count : 0 })
                .ToList();
        }
    }
}
