using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.EF.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides user data access.
    /// </summary>
    public interface IUserRepository
    {
        /// <summary>
        /// Adds a new user to the repository asynchronously.
        /// </summary>
        /// <param name="clientId">
        /// Target client unique identifier.
        /// </param>
        /// <param name="userData">
        /// Data to add.
        /// </param>
        /// <returns>
        /// Identifier of added user.
        /// </returns>
        Task<Guid> AddUserAsync(Guid clientId, UserInfo userData);

        /// <summary>
        /// Check if a user with the specified login exists asynchronously.
        /// </summary>
        /// <param name="userName">
        /// Login to check.
        /// </param>
        /// <returns>
        /// Returns <c>true</c> if a user with the specified login is found.
        /// </returns>
        Task<bool> CheckLoginExistsAsync(string userName);

        /// <summary>
        /// Removes the specified user account asynchronously.
        /// </summary>
        /// <param name="existingUserData">
        /// User account to remove.
        /// </param>
        Task DeleteUserAsync(UserAccount existingUserData);

        /// <summary>
        /// Enables the user asynchronously.
        /// </summary>
        /// <param name="clientID">
        /// The target user's unique identifier.
        /// </param>
        Task EnableUserAsync(Guid clientID);

        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <param name="homeGroupId">
        /// Home group unique identifier.
        /// If a value specified, it will get users of the group,
        /// otherwise all the users will be returned.
        /// </param>
        IQueryable<UserInfo> Get(Guid? homeGroupId);

        /// <summary>
        /// Get copyright group of users of client asynchronously.
        /// </summary>
        /// <param name="clientId">
        /// Target client unique identifier.
        /// </param>
        Task<Guid[]> GetAvalibleCopyrighGroupsAsync(Guid clientId);

        /// <summary>
        /// Gets the users by client unique identifier.
        /// </summary>
        /// <param name="clientId">
        /// Target client unique identifier.
        /// </param>
        /// <returns>
        /// List of users for client.
        /// </returns>
        IQueryable<UserInfo> GetByClientId(Guid clientId);

        /// <summary>
        /// Gets the client asynchronously.
        /// </summary>
        /// <param name="clientId">
        /// The client unique identifier.
        /// </param>
        /// <returns>Client information.</returns>
        Task<Client> GetClientAsync(Guid clientId);

        /// <summary>
        /// Gets the user by unique identifier asynchronously.
        /// </summary>
        /// <param name="userId">The user unique identifier.</param>
        Task<UserAccount> GetUserByIdAsync(Guid userId);

        /// <summary>
        /// Gets the user asynchronously by specified username and password.
        /// </summary>
        /// <param name="userName">
        /// Username to find user.
        /// </param>
        /// <param name="password">
        /// User password.
        /// </param>
        /// <returns>
        /// Instance of the found user or <c>null</c>.
        /// </returns>
        Task<UserAccount> GetUserByLoginAndPasswordAsync(string userName, string password);

        /// <summary>
        /// Updates user information asynchronously.
        /// </summary>
        /// <param name="userData">
        /// User data to update.
        /// </param>
        Task UpdateUserAsync(UserInfo userData);

        /// <summary>
        /// Adds the user to the user accouts repository asynchronously.
        /// </summary>
        /// <param name="account">
        /// The account to add.
        /// </param>
        Task UserAddAsync(UserAccount account);
    }
}
