using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.RemoteControl;
using System;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides remote control settings data access.
    /// </summary>
    public interface IRemoteControlServiceRepository : IRepository<RemoteCtrlSettings>
    {
        /// <summary>
        /// Applies the new remote control service settings.
        /// </summary>
        /// <param name="newSettings">The new remote control settings.</param>
        Task ApplySettingsAsync(UpdateSettings newSettings);

        /// <summary>
        /// Gets remote control service settings for the player.
        /// </summary>
        /// <param name="playerId">Player unique identifier.</param>
        Task<UpdateSettings> GetSettingsAsync(Guid playerId);
    }
}
