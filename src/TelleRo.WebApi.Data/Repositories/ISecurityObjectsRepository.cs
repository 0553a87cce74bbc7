using TelleRo.Cms.Auth.Security;
using TelleRo.Cms.EF.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides security data access.
    /// </summary>
    public interface ISecurityObjectsRepository : IRepository<security_objects>
    {
        /// <summary>
        /// Gets all user permissions.
        /// </summary>
        /// <param name="userId">
        /// Target user unique identifier.
        /// </param>
        IEnumerable<SecurityPermission> GetAllUserPermissions(Guid userId);

        /// <summary>
        /// Gets the list of all security objects.
        /// </summary>
        Task<Dictionary<Guid, string>> GetListAsync();

        /// <summary>
        /// Find permissions of the user to access the object asynchronously.
        /// </summary>
        /// <param name="objectId">
        ///  Target object unique identifier.
        /// </param>
        /// <param name="userId">
        ///  Target user unique identifier.
        /// </param>
        Task<SecurityPermission> GetObjectPermissionsAsync(Guid objectId, Guid userId);

        /// <summary>
        /// Find permissions of the user to access all objects asynchronously.
        /// </summary>
        /// <param name="userId">
        ///  Target user unique identifier.
        /// </param>
        Task<IEnumerable<SecurityPermission>> GetUserPermissionsAsync(Guid userId);

        /// <summary>
        /// Updates the permissions asynchronously.
        /// </summary>
        /// <param name="updatedSubjects">
        /// Security object to update.
        /// </param>
        /// <remarks>
        /// Unlike the "set permissions" method, this one will keep unhandled object instances intact.
        /// </remarks>
        Task UpdatePermissionsAsync(IEnumerable<ISecuritySubject> updatedSubjects);
    }
}
