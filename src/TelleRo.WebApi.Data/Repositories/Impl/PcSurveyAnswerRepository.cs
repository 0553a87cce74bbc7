/*
 * Renames answers that belong to one survey: it loads the survey's answers through the
 * survey-to-answer map, copies the new Name onto each matching tracked entity, and saves the
 * context.
 */
using TelleRo.Cms.EF.Entities;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class PcSurveyAnswerRepository
        : BaseRepository<PcSurveyAnswer>
        , IPcSurveyAnswerRepository
    {
        private readonly AppContext _context;

        public PcSurveyAnswerRepository(IUnitOfWork uow)
            : base(uow)
        {
            _context = uow as AppContext;
            if (_context == null)
                throw new ArgumentNullException(nameof(_context));

        }

        public async Task UpdateAnswersAsync(int surveyId, PcSurveyAnswer[] changedAnswers)
        {
            // Only answers mapped to the survey are loaded, and they are tracked, so setting Name
            // is enough for SaveChangesAsync to write it.
            var oldAnswers = await _context.PcSurveyAnswers
                .Join(
                    _context.PcSurveyPcSurveyAnswerMaps, 
                    a => a.Id,
                    amap => amap.PCSurveyAnswerId,
                    (a, amap) => new { a, amap })
                .Where(pair => pair.amap.PCSurveyId == surveyId)
                .Select(pair => pair.a)
                .ToListAsync();
            foreach (var newData in changedAnswers)
            {
                // An id not mapped to this survey makes First throw before SaveChangesAsync runs,
                // so none of the renames are saved; only Name is copied.
                var old = oldAnswers.First(x => x.Id == newData.Id);
                old.Name = newData.Name;
            }
            await _context.SaveChangesAsync();
        }
    }
}
