using TelleRo.Cms.EF.Entities;
using System;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides access to the PC UI templates.
    /// </summary>
    public interface IPcUiTemplateRepository : IRepository<PcUiTemplate>
    {
        /// <summary>
        /// Adds range of items to the collection asynchronously.
        /// </summary>
        /// <param name="playersToAddRecords">
        /// Player records to add.
        /// </param>
        Task AddPlayersRangeAsync(PcUiTemplatePlayer[] playersToAddRecords);

        /// <summary>
        /// Sets UI template for the list of players asynchronously.
        /// </summary>
        /// <param name="playerIds">
        /// List of player ids to set the template for.
        /// </param>
        /// <param name="templateId">
        /// Template id to set.
        /// </param>
        Task BatchSetTemplateToPlayerAsync(Guid[] playerIds, int templateId);

        /// <summary>
        /// Gets PC UI templates by client id.
        /// </summary>
        /// <param name="clientId">
        /// Client unique identifier.
        /// </param>
        Task<PcUiTemplate[]> GetByClientIdAsync(Guid clientId);

        /// <summary>
        /// Gets PC UI template by template id and client id asynchronously.
        /// </summary>
        /// <param name="clientId">
        /// Client unique identifier.
        /// </param>
        /// <param name="templateId">
        /// Template identifier.
        /// </param>
        Task<PcUiTemplate> GetByIdAsync(Guid clientId, int templateId);

        /// <summary>
        /// Gets PC UI templates for the list of player ids.
        /// </summary>
        /// <param name="playerIds">
        /// List of player ids to get templates for.
        /// </param>
        Task<PcUiTemplatePlayer[]> GetByPlayerIdsAsync(Guid[] playerIds);

        /// <summary>
        /// Gets list of players using specified profile asynchronously.
        /// </summary>
        /// <param name="templateId">
        /// PC user profile id to find players using it.
        /// </param>
        Task<Guid[]> GetPlayerIdsUsingProfileByProfileIdAsync(int templateId);

        /// <summary>
        /// Gets PC UI template for the player asynchronously.
        /// </summary>
        /// <param name="clientId">
        /// Client unique identifier.
        /// </param>
        /// <param name="playerId">
        /// Player id to get UI template for.
        /// </param>
        Task<PcUiTemplate> GetTemplateByPlayerIdAsync(Guid clientId, Guid playerId);

        /// <summary>
        /// Removes range of items from the collection asynchronously.
        /// </summary>
        /// <param name="playersToDeleteRecords">
        /// Records to delete.
        /// </param>
        Task RemovePlayersRangeAsync(PcUiTemplatePlayer[] playersToDeleteRecords);

        /// <summary>
        /// Sets UI template to player.
        /// </summary>
        /// <param name="playerId">
        /// Target player id.
        /// </param>
        /// <param name="templateId">
        /// Selected template id.
        /// </param>
        Task SetTemplateToPlayerAsync(Guid playerId, int templateId);
    }
}
