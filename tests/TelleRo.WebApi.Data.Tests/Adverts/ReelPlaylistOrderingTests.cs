/*
 * Checks ReelPlaylistMaterializedOrdering.Order on the shared test tree: the result is a filtered,
 * sorted copy, and the source keeps its order.
 */
using System.Linq;
using TelleRo.Cms.Core.Table;
using TelleRo.Cms.Dto.Dal.Reels;
using TelleRo.WebApi.Data.Models.Bundles;
using Xunit;
using static TelleRo.WebApi.Data.Tests.Adverts.FolderTreeOrderingTests;

namespace TelleRo.WebApi.Data.Tests.Adverts
{
    public class ReelPlaylistOrderingTests
    {
        [Fact]
        public void ReelPlaylistTreeIsCopiedThenSorted()
        {
            DbReelPlaylistMaterialized Playlist(bool archived) => new DbReelPlaylistMaterialized { IsArchived = archived };
            var root = Tree(Playlist(false), (10, Playlist(false)), (9, Playlist(false)), (20, Playlist(true)));

            // Excluding 9 and sorting descending leaves folder 1, active 10, then archived 20.
            var sorted = ReelPlaylistMaterializedOrdering.Order(root, x => x.Id != 9, x => x.Id.ToString(), SortOrder.Descending);
            Assert.Equal(new[] { 1, 10, 20 }, sorted.Children.Select(x => x.Id));
            Assert.Equal(new[] { 10, 9, 1, 20 }, root.Children.Select(x => x.Id));

            var natural = ReelPlaylistMaterializedOrdering.Order(root, x => true, x => x.Id.ToString(), SortOrder.Ascending);
            // Ascending puts "9" before "10", which an ordinal string comparison would reverse, so
            // the text is compared numerically.
            Assert.Equal(new[] { 1, 9, 10, 20 }, natural.Children.Select(x => x.Id));
        }
    }
}
