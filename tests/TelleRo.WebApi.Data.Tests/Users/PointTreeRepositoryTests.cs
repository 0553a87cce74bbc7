/*
 * Builds a tree of a root with children a and b, plus two user accounts, one with the root as home
 * group and one without. The first block saves only the adds explicitly, then renames a and moves
 * b under a, so the second block shows that renames and moves are stored by the repository calls
 * themselves. Reads then check that subtrees hold direct children only and that a user's tree is
 * the home group node.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Users
{
    public class PointTreeRepositoryTests
    {
        [Fact]
        public async Task ReadAndChangeThePointsTree()
        {
            var root = new pointstree { PointsTreeID = Guid.NewGuid(), ParentID = Guid.Empty, Name = "root" };
            var a = new pointstree { PointsTreeID = Guid.NewGuid(), ParentID = root.PointsTreeID, Name = "a" };
            var b = new pointstree { PointsTreeID = Guid.NewGuid(), ParentID = root.PointsTreeID, Name = "b" };
            var userId = Guid.NewGuid();
            var homeless = Guid.NewGuid();
            using (var uow = Db.NewUnitOfWork())
            {
                IPointTreeRepository tree = new PointTreeRepository(uow);
                tree.PointsTreeAdd(root);
                tree.PointsTreeAdd(a);
                tree.PointsTreeAdd(b);
                uow.UserAccounts.Add(new UserAccount { Id = userId, ClientId = Guid.NewGuid(), HomeGroupId = root.PointsTreeID });
                uow.UserAccounts.Add(new UserAccount { Id = homeless, ClientId = Guid.NewGuid() });
                await uow.SaveChangesAsync();

                await tree.RenameNodeAsync(a.PointsTreeID, "a renamed");
                await tree.ChangeNodeRootAsync(b.PointsTreeID, a.PointsTreeID);
                // Renaming a node that does not exist is expected to pass without an error.
                await tree.RenameNodeAsync(Guid.NewGuid(), "nothing");
            }

            using (var uow = Db.NewUnitOfWork())
            {
                IPointTreeRepository tree = new PointTreeRepository(uow);
                // After the move the root's subtree is a alone, so GetPointsSubTree returns direct
                // children and not b below a.
                Assert.Equal(new[] { "a renamed" }, tree.GetPointsSubTree(root.PointsTreeID).Select(x => x.Name));
                Assert.Equal(new[] { "b" }, tree.GetPointsSubTree(a.PointsTreeID).Select(x => x.Name));
                Assert.Equal("root", (await tree.GetPointByIdAsync(root.PointsTreeID)).Name);
                Assert.Null(await tree.GetPointByIdAsync(Guid.NewGuid()));
                // The root, its child a and a's child b make three, proving the move kept every
                // node.
                Assert.Equal(3, tree.GetAllPoints().Count(x => x.PointsTreeID == root.PointsTreeID || x.ParentID == root.PointsTreeID || x.ParentID == a.PointsTreeID));

                Assert.Equal(root.PointsTreeID, tree.GetPointsTreeForUser(userId).PointsTreeID);
                Assert.Equal(root.PointsTreeID, (await tree.GetPointsTreeForUserAsync(userId)).PointsTreeID);
                // A user without a home group and an unknown user both give null.
                Assert.Null(tree.GetPointsTreeForUser(homeless));
                Assert.Null(tree.GetPointsTreeForUser(Guid.NewGuid()));
                Assert.Null(await tree.GetPointsTreeForUserAsync(Guid.NewGuid()));

                await tree.RemoveTreeNodeAsync(b.PointsTreeID);
                // Removing b leaves a with no children.
                Assert.Empty(tree.GetPointsSubTree(a.PointsTreeID));
            }
        }
    }
}
