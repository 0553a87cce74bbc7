/*
 * Reads and writes per-user permission levels on secured objects, mostly through the EF context
 * taken from the unit of work. Reads return every object with the user's level (0 where no row
 * exists), only objects the user has rows for, one object's highest level, or a map of object ids
 * to display names. Writes update existing user-object rows or add new ones, then save them
 * together.
 */
using TelleRo.Cms.Auth.Security;
using TelleRo.Cms.EF.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class SecurityObjectRepository : BaseRepository<security_objects>, ISecurityObjectsRepository
    {
        private readonly AppContext _context;

        public SecurityObjectRepository(IUnitOfWork uow)
            : base(uow)
        {
            // The unit of work is cast to the EF context that the direct queries below use, and
            // the cast yields null when the unit of work is a different type.
            _context = uow as AppContext;
        }

        public IEnumerable<SecurityPermission> GetAllUserPermissions(Guid userId)
        {
            // An unknown user id gets an empty result rather than a list of objects at level 0.
            if (_context.UserAccounts.SingleOrDefault(c => c.Id == userId) != null)
                return (from securityObject in _context.security_objects
                    join jUserPermissions in _context.security_user_permissions on new {securityObject.ObjectId, UserId = userId}
                        equals new {jUserPermissions.ObjectId, jUserPermissions.UserId}
                        into gjUserPermissions
                    from userPermissions in gjUserPermissions.DefaultIfEmpty()
                    select new SecurityPermission
                    {
                        SecureObjectId = securityObject.ObjectId,
                        Permission = userPermissions != null ? userPermissions.Permission : 0
                    })
                    .Distinct()
                    .ToList();

            return Enumerable.Empty<SecurityPermission>();
        }

        public async Task<Dictionary<Guid, string>> GetListAsync()
        {
            return await _context.security_objects.ToDictionaryAsync(k => k.ObjectId, v => v.DisplayName);
        }

        public async Task<SecurityPermission> GetObjectPermissionsAsync(Guid objectId, Guid userId)
        {
            // The rows are loaded first and mapped in memory, so the checks below scan the loaded
            // list.
            var permissions = (await _context.security_user_permissions
                    .Where(x => x.ObjectId == objectId && x.UserId == userId)
                    .ToListAsync())
                .Select(x => new SecurityPermission {Permission = x.Permission.Value, SecureObjectId = x.ObjectId});

            // The highest level found wins. Rows with levels 1 and 2 give 2, and no rows at all
            // give 0.
            if (permissions.Any(x => x.Permission == 2))
                return new SecurityPermission {Permission = 2, SecureObjectId = objectId};

            if (permissions.Any(x => x.Permission == 1))
                return new SecurityPermission {Permission = 1, SecureObjectId = objectId};

            return new SecurityPermission {Permission = 0, SecureObjectId = objectId};
        }

        public async Task<IEnumerable<SecurityPermission>> GetUserPermissionsAsync(Guid userId)
        {
            // This inner join drops objects that have no row for the user and adds no zero
            // entries, unlike GetAllUserPermissions.
            var results = await GetRepositoryQueryable<security_objects>()
                .Join(GetRepositoryQueryable<security_user_permissions>(),
                    securityObject => securityObject.ObjectId,
                    userPermissions => userPermissions.ObjectId,
                    (securityObject, userPermissions) => new {securityObject, userPermissions})
                .Where(x => x.userPermissions.UserId == userId)
                .Select(x => new {x.securityObject.ObjectId, x.userPermissions.Permission})
                .ToListAsync();

            return results
                .Select(x => new SecurityPermission {SecureObjectId = x.ObjectId, Permission = x.Permission});
        }

        public async Task UpdatePermissionsAsync(IEnumerable<ISecuritySubject> updatedSubjects)
        {
            foreach (var subject in updatedSubjects)
            foreach (var permission in subject.Permissions)
            {
                // The row is looked up by user id and object id. Existing rows get their level
                // overwritten, and missing ones are added.
                var model = await _context.security_user_permissions.FindAsync(subject.Id, permission.Key);
                if (model != null)
                    model.Permission = permission.Value;
                else
                    _context.security_user_permissions.Add(new security_user_permissions
                    {
                        UserId = subject.Id,
                        ObjectId = permission.Key,
                        Permission = permission.Value
                    });
            }

            // Every change is written in this single save, so nothing reaches the database if the
            // loop throws.
            await _context.SaveChangesAsync();
        }
    }
}
