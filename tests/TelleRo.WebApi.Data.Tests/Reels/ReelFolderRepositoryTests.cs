/*
 * Checks, over three separate units of work, that reel playlist folders stored as a nested-set
 * tree come back correctly. The first unit stores the tree, two users, three reels and their
 * folder mappings, then renames one folder. The second unit reads folders by user and by client,
 * with and without a starting folder, reads the mappings, then deletes one mapping and one folder.
 * The third unit confirms the deletes were saved. Each unit reads only what the one before it
 * saved through `Db.NewUnitOfWork`.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Reels
{
    public class ReelFolderRepositoryTests
    {
        [Fact]
        public async Task FolderTreeAndPlaylistMaps()
        {
            var clientId = Guid.NewGuid();
            // Builds a folder for the test client from its nested-set bounds. Left and Right must
            // enclose the bounds of every descendant.
            ReelPlaylistFolder Folder(string name, int left, int right, bool root = false) =>
                new ReelPlaylistFolder { ClientId = clientId, Name = name, Left = left, Right = right, IsClientRoot = root };
            // root spans 1..8 and holds home (2..5), which holds child (3..4). sibling (6..7) sits
            // next to home under root, so the expected depths are root 0, home 1, child 2 and
            // sibling 1.
            var root = Folder("root", 1, 8, true);
            var home = Folder("home", 2, 5);
            var child = Folder("child", 3, 4);
            var sibling = Folder("sibling", 6, 7);
            var user = new UserAccount { Id = Guid.NewGuid(), ClientId = clientId, Login = "reels" };
            // homeless never gets a home folder, which drives the null root check in the second
            // unit.
            var homeless = new UserAccount { Id = Guid.NewGuid(), ClientId = clientId, Login = "homeless" };
            Bundle Reel(Guid userId) => new Bundle { BundleID = Guid.NewGuid(), ClientId = clientId, UserId = userId, IsReel = true, Name = "reel", Updated = DateTime.Now, Added = DateTime.Now };
            // The two reels owned by user are mapped to child, and the reel owned by homeless is
            // mapped to sibling.
            var reels = new[] { Reel(user.Id), Reel(user.Id), Reel(homeless.Id) };
            using (var uow = Db.NewUnitOfWork())
            {
                IReelFolderRepository folders = new ReelFolderRepository(uow);
                await folders.AddRangeAsync(new[] { root, home, child, sibling });
                // The folders are created without ids, so home.Id can be used as the user's home
                // folder only after AddRangeAsync has stored them.
                user.AdvertHomeFolderId = home.Id;
                uow.UserAccounts.AddRange(new[] { user, homeless });
                uow.bundles.AddRange(reels);
                // Users and reels are saved before any mapping is added, so each map row refers to
                // a playlist that is already stored.
                await uow.SaveChangesAsync();
                await folders.AddReelPlaylistToFolderAsync(new ReelPlaylistFolderMap { ReelPlaylistId = reels[0].BundleID, FolderId = child.Id });
                await folders.AddReelPlaylistToFolderAsync(new ReelPlaylistFolderMap { ReelPlaylistId = reels[1].BundleID, FolderId = child.Id });
                await folders.AddReelPlaylistToFolderAsync(new ReelPlaylistFolderMap { ReelPlaylistId = reels[2].BundleID, FolderId = sibling.Id });
                // ChangeAsync applies the lambda to the stored folder with that id. The second
                // unit expects to read the new name back.
                await folders.ChangeAsync(x => x.Name = "child v2", child.Id);
            }

            using (var uow = Db.NewUnitOfWork())
            {
                IReelFolderRepository folders = new ReelFolderRepository(uow);
                // A user's folders are the subtree of their home folder, with depth counted from
                // the client root, not from home.
                Assert.Equal(new[] { ("home", 1), ("child v2", 2) }, folders.GetUserFolders(user.Id).OrderBy(x => x.Left).Select(x => (x.Name, x.Depth)));
                Assert.Equal(new[] { "child v2" }, folders.GetUserFolders(user.Id, child.Id).Select(x => x.Name));
                // A starting folder outside the user's home subtree, either its parent root or the
                // unrelated sibling, yields the whole home subtree rather than an empty list.
                Assert.Equal(new[] { "home", "child v2" }, folders.GetUserFolders(user.Id, root.Id).OrderBy(x => x.Left).Select(x => x.Name));
                Assert.Equal(new[] { "home", "child v2" }, folders.GetUserFolders(user.Id, sibling.Id).OrderBy(x => x.Left).Select(x => x.Name));
                // For a client, the full tree comes back with depths 0, 1, 2 and 1.
                Assert.Equal(new[] { ("root", 0), ("home", 1), ("child v2", 2), ("sibling", 1) }, folders.GetClientFolders(clientId).OrderBy(x => x.Left).Select(x => (x.Name, x.Depth)));
                Assert.Equal(new[] { "child v2" }, folders.GetClientFolders(clientId, child.Id).Select(x => x.Name));
                // Client queries with a starting folder return just that folder's subtree, and
                // sibling is accepted here even though it is outside user's tree.
                Assert.Equal(new[] { "sibling" }, folders.GetClientFolders(clientId, sibling.Id).Select(x => x.Name));
                Assert.Equal(("home", home.Id), ((await folders.GetUserRootFolderAsync(user.Id)).Name, (await folders.GetUserRootFolderAsync(user.Id)).Id));
                // A user with no AdvertHomeFolderId has no root folder, so the result is null and
                // no exception is thrown.
                Assert.Null(await folders.GetUserRootFolderAsync(homeless.Id));
                // Only requested ids that lie inside the user's tree are returned, so sibling is
                // dropped.
                Assert.Equal(new[] { child.Id }, folders.GetListByUserId(user.Id, new[] { child.Id, sibling.Id }).Select(x => x.Id));

                var forUser = await folders.GetReelPlaylistFolderMappingsForUserAsync(user.Id);
                // The user's mappings are keyed by folder, and sibling's mapping is not among
                // them.
                Assert.Equal(new[] { child.Id }, forUser.Keys);
                Assert.Equal(reels.Take(2).Select(x => x.BundleID).OrderBy(x => x), forUser[child.Id].OrderBy(x => x));
                Assert.Equal(new[] { child.Id, sibling.Id }.OrderBy(x => x), (await folders.GetReelPlaylistFolderMappingsForClientAsync(clientId)).Keys.OrderBy(x => x));

                var map = await folders.GetReelPlaylistFolderMappingAsync(reels[2].BundleID);
                Assert.Equal(sibling.Id, map.FolderId);
                Assert.Null(await folders.GetReelPlaylistFolderMappingAsync(Guid.NewGuid()));
                // The mapping is removed before its folder. The third unit checks that both
                // deletions were saved.
                await folders.RemoveFolderMapAsync(map);
                await folders.RemoveAsync(await folders.FindAsync(sibling.Id));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                IReelFolderRepository folders = new ReelFolderRepository(uow);
                Assert.Null(await folders.GetReelPlaylistFolderMappingAsync(reels[2].BundleID));
                Assert.Null(await folders.FindAsync(sibling.Id));
            }
        }
    }
}
