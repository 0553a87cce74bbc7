/*
 * Checks that DbAdvertOrdering.Order returns a filtered, sorted copy of an advert tree and leaves
 * the input tree in its original order. In the copy the folder comes first, active adverts come
 * before archived ones, and names compare naturally. The Tree helper is also used by the reel
 * playlist tests through a static import.
 */
using System.Linq;
using TelleRo.Cms.Core.Models;
using TelleRo.Cms.Core.Table;
using TelleRo.Cms.Dto.Dal.Adverts;
using TelleRo.WebApi.Data.Repositories.Adverts;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Adverts
{
    public class FolderTreeOrderingTests
    {
        /// <summary>
        /// Builds root 0 with the leaves as children in the given order, then inserts folder 1 at
        /// index 2, so leaves 2,3,4,5 give 2,3,1,4,5. The folder holds one child, id 11, which
        /// shares the first leaf's data object. The insert needs at least two leaves. In every call
        /// here, the second constructor argument equals the parent's id.
        /// </summary>
        internal static GenericTreeNode<int, T> Tree<T>(T folderData, params (int id, T data)[] leaves)
        {
            var root = new GenericTreeNode<int, T>(0, 0, default, null);
            var folder = new GenericTreeNode<int, T>(1, 0, folderData, root);
            folder.Children.Add(new GenericTreeNode<int, T>(11, 1, leaves[0].data, folder));
            root.Children.AddRange(leaves.Select(x => new GenericTreeNode<int, T>(x.id, 0, x.data, root)));
            root.Children.Insert(2, folder);
            return root;
        }

        [Fact]
        public void AdvertTreeIsCopiedThenSortedFoldersActiveNatural()
        {
            DbAdvert Advert(string name, bool archived) => new DbAdvert { Name = name, IsArchived = archived };
            var root = Tree(null, (2, Advert("ad 10", false)), (3, Advert("ad 9", true)), (4, Advert("ad 2", false)), (5, Advert("skip", false)));

            var sorted = DbAdvertOrdering.Order(root, x => x.Data?.Name != "skip", x => x.Data?.Name, SortOrder.Ascending);
            // The filter drops 5. Folder 1 comes first, and "ad 2" comes before "ad 10" in natural
            // order. Archived "ad 9" goes last even though its name sorts between them.
            Assert.Equal(new[] { 1, 4, 2, 3 }, sorted.Children.Select(x => x.Id));
            Assert.Equal(new[] { 2, 3, 1, 4, 5 }, root.Children.Select(x => x.Id));
            // The copy holds a different data object for advert 2 than the source tree does.
            Assert.NotSame(root.Children[0].Data, sorted.Children[2].Data);

            var descending = DbAdvertOrdering.Order(root, x => true, x => x.Id, SortOrder.Descending);
            // Ordering by Id descending gives 5,4,2 among the active adverts, with archived 3
            // still last. Id 5 is present again, which shows the first call did not change root.
            Assert.Equal(new[] { 1, 5, 4, 2, 3 }, descending.Children.Select(x => x.Id));
            Assert.Equal(11, Assert.Single(descending.Children[0].Children).Id);
        }
    }
}
