/*
 * Stores one user's permissions over three security objects in two calls, then reads them back
 * through the repository's several views. The second call names only the middle object, and the
 * reads show that it overwrites that object's value while the first object's earlier value stays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Auth.Security;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Users
{
    public class SecurityObjectRepositoryTests
    {
        /// <summary>
        /// Minimal subject carrying only the user id and an object-id to permission map, which is
        /// all UpdatePermissionsAsync is given here.
        /// </summary>
        private class Subject : ISecuritySubject
        {
            public Guid Id { get; set; }

            public IDictionary<Guid, int> Permissions { get; set; }
        }

        [Fact]
        public async Task ReadAndSaveUserPermissions()
        {
            var userId = Guid.NewGuid();
            var objects = Enumerable.Range(1, 3).Select(i => new security_objects { ObjectId = Guid.NewGuid(), DisplayName = "object " + i }).ToArray();
            using (var uow = Db.NewUnitOfWork())
            {
                uow.UserAccounts.Add(new UserAccount { Id = userId, ClientId = Guid.NewGuid(), Login = "sec-" + userId });
                await new SecurityObjectRepository(uow).AddRangeAsync(objects);

                ISecurityObjectsRepository repository = new SecurityObjectRepository(uow);
                await repository.UpdatePermissionsAsync(new[]
                {
                    new Subject { Id = userId, Permissions = new Dictionary<Guid, int> { [objects[0].ObjectId] = 1, [objects[1].ObjectId] = 1 } }
                });
                await repository.UpdatePermissionsAsync(new[]
                {
                    new Subject { Id = userId, Permissions = new Dictionary<Guid, int> { [objects[1].ObjectId] = 2 } }
                });
            }

            using (var uow = Db.NewUnitOfWork())
            {
                ISecurityObjectsRepository repository = new SecurityObjectRepository(uow);
                var all = repository.GetAllUserPermissions(userId).ToDictionary(x => x.SecureObjectId, x => x.Permission);
                // Every object appears in the full list: objects 0 and 1 hold 1 and 2, and object
                // 2, never granted, shows 0.
                Assert.Equal(new int?[] { 1, 2, 0 }, objects.Select(x => all[x.ObjectId]));
                Assert.Empty(repository.GetAllUserPermissions(Guid.NewGuid()));

                // GetUserPermissionsAsync holds only the granted objects; sorting by permission 1
                // then 2 gives object 0 then object 1.
                var own = (await repository.GetUserPermissionsAsync(userId)).OrderBy(x => x.Permission).ToList();
                Assert.Equal(new[] { objects[0].ObjectId, objects[1].ObjectId }, own.Select(x => x.SecureObjectId));

                Assert.Equal(2, (await repository.GetObjectPermissionsAsync(objects[1].ObjectId, userId)).Permission);
                Assert.Equal(1, (await repository.GetObjectPermissionsAsync(objects[0].ObjectId, userId)).Permission);
                // An object with no grant still returns a result, with permission 0.
                Assert.Equal(0, (await repository.GetObjectPermissionsAsync(objects[2].ObjectId, userId)).Permission);

                // GetListAsync maps each object id to its display name.
                Assert.Equal("object 3", (await repository.GetListAsync())[objects[2].ObjectId]);
            }
        }
    }
}
