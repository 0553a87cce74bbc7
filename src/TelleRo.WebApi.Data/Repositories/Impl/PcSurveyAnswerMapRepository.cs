/*
 * Makes the set of answers mapped to a survey equal to a given list of answer ids by deleting
 * extra map rows and adding missing ones, then saving through the AppContext.
 */
using TelleRo.Cms.EF.Entities;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class PcSurveyAnswerMapRepository
        : BaseRepository<PcSurveyPcSurveyAnswerMap>
        , IPcSurveyAnswerMapRepository
    {
        private readonly AppContext _context;

        public PcSurveyAnswerMapRepository(IUnitOfWork uow)
            : base(uow)
        {
            _context = uow as AppContext;
            if (_context == null)
                throw new ArgumentNullException(nameof(_context));
        }

        /// <summary>
        /// The current maps are read synchronously, then diffed: with maps {1,2} and answers {2,3},
        /// map 1 is removed and map 3 added; Except also drops duplicate ids in the input.
        /// </summary>
        public Task AssignAnswersAsync(int id, int[] answers)
        {
            var assigned = _context.PcSurveyPcSurveyAnswerMaps.Where(x => x.PCSurveyId == id).ToArray();
            _context.PcSurveyPcSurveyAnswerMaps.RemoveRange(assigned.Where(x => !answers.Contains(x.PCSurveyAnswerId)));
            var maps = answers
                .Except(assigned.Select(x => x.PCSurveyAnswerId))
                .Select(x => new PcSurveyPcSurveyAnswerMap { PCSurveyAnswerId = x, PCSurveyId = id })
                .ToArray();
            _context.PcSurveyPcSurveyAnswerMaps.AddRange(maps);
            return _context.SaveChangesAsync();
        }
    }
}
