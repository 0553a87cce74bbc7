using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.RemoteControl;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides access to the player updates.
    /// </summary>
    public interface IPlayerUpdatesRepository : IRepository<PlayerUpdate>
    {
        /// <summary>
        /// Adds new update information to the repository asynchronously.
        /// </summary>
        /// <param name="updateInfo">
        /// Update information to add.
        /// </param>
        Task<Guid> AddUpdateAsync(PlayerUpdateDto updateInfo);

        /// <summary>
        /// Edit update information.
        /// </summary>
        /// <param name="updateInfo">
        /// Update information to edit.
        /// </param>
        Task<Guid> EditUpdateAsync(PlayerUpdateDto updateInfo);

        /// <summary>
        /// Gets update file container type info by update file container type id asynchronously.
        /// </summary>
        /// <param name="typeId">
        /// Update file container type id.
        /// </param>
        Task<PlayerUpdateFileContainerType> GetContainerTypeByIdAsync(string typeId);

        /// <summary>
        /// Gets update types asynchronously.
        /// </summary>
        Task<List<PlayerUpdateFileContainerType>> GetContainerTypesAsync();

        /// <summary>
        /// Gets OS architectures list asynchronously.
        /// </summary>
        Task<List<PlayerUpdateOsArch>> GetOsArchesAsync();

        /// <summary>
        /// Gets OS types list asynchronously.
        /// </summary>
        Task<List<PlayerUpdateOsType>> GetOsTypesAsync();

        /// <summary>
        /// Gets OS versions list asynchronously.
        /// </summary>
        Task<List<PlayerUpdateOsVersion>> GetOsVersionsAsync();

        /// <summary>
        /// Gets player types list asynchronously.
        /// </summary>
        Task<List<PlayerUpdatePlayerType>> GetPlayerTypesAsync();

        /// <summary>
        /// Gets player update release types list asynchronously.
        /// </summary>
        Task<List<PlayerUpdateReleaseType>> GetReleaseTypesAsync();

        /// <summary>
        /// Gets player updates asynchronously.
        /// </summary>
        /// <param name="updateInfo">
        /// Player update info to search with.
        /// </param>
        Task<List<PlayerUpdateDto>> GetUpdatesAsync(PlayerUpdateDtoFilter updateInfo);

        /// <summary>
        /// Removes player update information from the repository.
        /// </summary>
        /// <param name="updateId">
        /// Update identifier to remove.
        /// </param>
        void RemoveUpdateById(Guid updateId);
    }
}
