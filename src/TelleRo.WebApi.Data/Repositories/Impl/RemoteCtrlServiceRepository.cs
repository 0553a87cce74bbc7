/*
 * Saves and loads a player's update schedule, converting between the UpdateSettings model and the
 * stored RemoteCtrlSettings row. ApplySettingsAsync inserts or updates the row through the unit of
 * work. GetSettingsAsync reads the AppContext directly, which is why the constructor requires the
 * unit of work to be that context.
 */
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.RemoteControl;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class RemoteCtrlServiceRepository : BaseRepository<RemoteCtrlSettings>, IRemoteControlServiceRepository
    {
        private readonly AppContext _context;

        public RemoteCtrlServiceRepository(IUnitOfWork uow) : base(uow)
        {
            // The cast gives null for any other IUnitOfWork, so construction fails at once rather
            // than on the first read.
            _context = uow as AppContext;
            if(_context == null)
            {
                throw new ArgumentNullException(nameof(_context));
            }
        }

        public async Task ApplySettingsAsync(UpdateSettings newSettings)
        {
            bool wasUpdate = false;
            // An empty Id means a new row: a fresh Guid is assigned and also written back to the
            // caller's object. Any other Id is treated as an existing row to update.
            if (newSettings.Id == Guid.Empty)
            {
                newSettings.Id = Guid.NewGuid();
            }
            else
            {
                wasUpdate = true;
            }

            // CheckDelay is stored as whole seconds, and the cast truncates, so 90.7 s is saved as
            // 90.
            RemoteCtrlSettings settings = new RemoteCtrlSettings()
            {
                Id = newSettings.Id,
                CheckDelay = (long)newSettings.CheckDelay.TotalSeconds,
                DownloadEnd = newSettings.DownloadEnd,
                DownloadStart = newSettings.DownloadStart,
                PlayerId = newSettings.PlayerId,
                ReleaseType = newSettings.ReleaseType,
                UpdateEnd = newSettings.UpdateEnd,
                UpdateStart = newSettings.UpdateStart
            };

            if (wasUpdate)
            {
                UnitOfWork.Update(settings);
                await UnitOfWork.SaveChangesAsync();
            }
            else
            {
                UnitOfWork.Add(settings);
                await UnitOfWork.SaveChangesAsync();
            }
        }

        public async Task<UpdateSettings> GetSettingsAsync(Guid playerId)
        {
            // Returns null when the player has no row; if several rows exist, the first one the
            // query yields is used.
            RemoteCtrlSettings settings = await _context.RemoteCtrlSettings.Where(x => x.PlayerId == playerId).FirstOrDefaultAsync();
            if (settings == default(RemoteCtrlSettings))
            {
                return null;
            }
            // Reverses the seconds conversion, so a stored 90 becomes a TimeSpan of 1:30.
            return new UpdateSettings()
            {
                Id = settings.Id,
                PlayerId = settings.PlayerId,
                CheckDelay = TimeSpan.FromSeconds(settings.CheckDelay),
                DownloadEnd = settings.DownloadEnd,
                DownloadStart = settings.DownloadStart,
                ReleaseType = settings.ReleaseType,
                UpdateEnd = settings.UpdateEnd,
                UpdateStart = settings.UpdateStart
            };
        }
    }
}
