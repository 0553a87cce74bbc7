using TelleRo.Cms.EF.Entities;

using System;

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
    }
}
