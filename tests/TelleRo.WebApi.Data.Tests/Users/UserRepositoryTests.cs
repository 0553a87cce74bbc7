/*
 * Integration tests for UserRepository against the database reached through Db.NewUnitOfWork. Each
 * test seeds its own client, player node and advert folder through AddClientWithFoldersAsync, then
 * writes through one unit of work. It reads back through a second unit of work, so the assertions
 * see what was stored. Random Guid suffixes keep logins and ids from clashing with other rows in
 * the shared database.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Users
{
    public class UserRepositoryTests
    {
        /// <summary>A client with a player folder and an advert folder, as a user's home.</summary>
        internal static async Task<(Guid ClientId, Guid NodeId, int FolderId)> AddClientWithFoldersAsync()
        {
            using var uow = Db.NewUnitOfWork();
            // The client starts disabled so ManageUsersAndClients can see EnableUserAsync clear
            // the flag.
            var client = new Client { ClientId = Guid.NewGuid(), Name = "client", Disabled = true };
            var node = new pointstree { PointsTreeID = Guid.NewGuid(), ParentID = Guid.Empty, Name = "home players" };
            var folder = new ReelPlaylistFolder { ClientId = client.ClientId, Name = "home adverts" };
            uow.Clients.Add(client);
            uow.pointstrees.Add(node);
            uow.ReelPlaylistFolders.Add(folder);
            await uow.SaveChangesAsync();
            // The folder's Id is not set before SaveChangesAsync, so the tuple is built only after
            // the save.
            return (client.ClientId, node.PointsTreeID, folder.Id);
        }

        [Fact]
        public async Task LogInAndLookUpUsers()
        {
            var (clientId, nodeId, folderId) = await AddClientWithFoldersAsync();
            // The Guid suffix keeps the login unique, which CheckLoginExistsAsync and the login
            // lookup rely on.
            var login = "user-" + Guid.NewGuid();
            Guid userId;
            using (var uow = Db.NewUnitOfWork())
            {
                IUserRepository users = new UserRepository(uow);
                userId = await users.AddUserAsync(clientId, new UserInfo
                {
                    Login = login, Password = "Secret", HomePlayerFolderId = nodeId, HomeAdvertFolderId = folderId, AccessLevel = 3, DisplayName = "First"
                });
                // A second user on the same node, folder and client makes Get(nodeId) and
                // GetByClientId return two rows.
                await users.AddUserAsync(clientId, new UserInfo
                {
                    Login = login + "-2", Password = "x", HomePlayerFolderId = nodeId, HomeAdvertFolderId = folderId
                });
            }

            // A fresh unit of work, so lookups read stored data rather than entities still tracked
            // by the first one.
            using (var uow = Db.NewUnitOfWork())
            {
                IUserRepository users = new UserRepository(uow);
                Assert.Equal(userId, (await users.GetUserByLoginAndPasswordAsync(login, "Secret")).Id);
                // Only the case differs from the stored "Secret", and the test expects null, so
                // password matching is case-sensitive.
                Assert.Null(await users.GetUserByLoginAndPasswordAsync(login, "secret"));
                Assert.Null(await users.GetUserByLoginAndPasswordAsync(login, "wrong"));
                Assert.Equal("First", (await users.GetUserByIdAsync(userId)).DisplayName);
                Assert.Null(await users.GetUserByIdAsync(Guid.NewGuid()));
                Assert.True(await users.CheckLoginExistsAsync(login));
                Assert.False(await users.CheckLoginExistsAsync(login + "-none"));

                // Sorted by login before comparing, since the test does not rely on the order Get
                // returns.
                var byNode = users.Get(nodeId).OrderBy(x => x.Login).ToList();
                Assert.Equal(new[] { login, login + "-2" }, byNode.Select(x => x.Login));
                Assert.Equal("home players", byNode[0].HomePlayerFolderName);
                Assert.Equal("home adverts", byNode[0].HomeAdvertFolderName);
                // Listings are expected to leave Password null while still filling the folder
                // names.
                Assert.Null(byNode[0].Password);
                Assert.Equal(2, users.GetByClientId(clientId).Count());
                Assert.Empty(users.GetByClientId(Guid.NewGuid()));
            }
        }

        [Fact]
        public async Task ManageUsersAndClients()
        {
            var (clientId, nodeId, folderId) = await AddClientWithFoldersAsync();
            var groupId = Guid.NewGuid();
            var newClientId = Guid.NewGuid();
            var account = new UserAccount
            {
                Id = Guid.NewGuid(), ClientId = newClientId, Login = "added-" + Guid.NewGuid(), Password = "p", Email = "",
                Client = new Client { ClientId = newClientId, Name = "new client" }
            };
            using (var uow = Db.NewUnitOfWork())
            {
                uow.AllowedCopyright.Add(new AllowedCopyright { ClientId = clientId, CopyrighGroupID = groupId });
                await uow.SaveChangesAsync();

                IUserRepository users = new UserRepository(uow);
                // The account carries a nested Client, and the check on newClientId below expects
                // it to be stored with the user.
                await users.UserAddAsync(account);
                await users.EnableUserAsync(clientId);
                // Moves the added account to the first client and changes its access level and
                // display name. Password is left unset here, yet the check below expects "p" to
                // stay.
                await users.UpdateUserAsync(new UserInfo
                {
                    Id = account.Id, ClientId = clientId, HomePlayerFolderId = nodeId, HomeAdvertFolderId = folderId, AccessLevel = 5, DisplayName = "Renamed"
                });
                // An id with no stored user; the test expects this call to finish without
                // throwing.
                await users.UpdateUserAsync(new UserInfo { Id = Guid.NewGuid(), Login = "nobody" });
            }

            using (var uow = Db.NewUnitOfWork())
            {
                IUserRepository users = new UserRepository(uow);
                Assert.False((await users.GetClientAsync(clientId)).Disabled);
                Assert.Equal("new client", (await users.GetClientAsync(newClientId)).Name);
                Assert.Equal(new[] { groupId }, await users.GetAvalibleCopyrighGroupsAsync(clientId));

                var updated = await users.GetUserByIdAsync(account.Id);
                Assert.Equal((clientId, 5, "Renamed", "p"), (updated.ClientId, updated.AccessLevel, updated.DisplayName, updated.Password));
                // Single holds because this test adds no other user to the client it seeded.
                Assert.Equal(account.Login, users.GetByClientId(clientId).Single().Login);

                await users.DeleteUserAsync(updated);
                Assert.Null(await users.GetUserByIdAsync(account.Id));
            }
        }
    }
}
