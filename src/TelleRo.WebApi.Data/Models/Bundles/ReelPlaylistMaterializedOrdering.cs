/*
 * Returns a sorted, filtered copy of a reel playlist tree. A public Order call clones the root
 * node, then walks the clone top-down: at each non-leaf node, OrderNodes filters and sorts the
 * Children list, the result replaces that list, and the same walk continues into the kept
 * children. Sorting puts non-leaf nodes first, then non-archived nodes, and only then applies the
 * caller's key. String keys go through a separate overload that uses a case-insensitive natural
 * comparer. C# picks that overload over the generic one for string-returning keys, because it
 * prefers the non-generic method.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TelleRo.Cms.Core.Models;
using TelleRo.Cms.Core.Table;
using TelleRo.Cms.Dto.Dal.Reels;

using NaturalSort.Extension;
using NClone;


namespace TelleRo.WebApi.Data.Models.Bundles
{
	public static class ReelPlaylistMaterializedOrdering
	{
		/// <summary>
		/// Handles keys compared by their default comparer, such as numbers or dates. Strings are
		/// handled by the overload below.
		/// </summary>
		public static Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized> Order<TKey>(Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized> rootNode, Func<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>, bool> filterby, Func<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>, TKey> orderby, SortOrder sortOrder)
		{
			// Only the clone's Children lists are reassigned, so the tree passed in as rootNode is
			// not sorted. The filter is never tested against the root itself, only against its
			// descendants.
			Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized> rootNodeClone = Clone.ObjectGraph(rootNode);
			ReelPlaylistMaterializedOrdering.SortChildNodesInPlace(rootNodeClone, filterby, orderby, sortOrder);

			return rootNodeClone;
		}

		/// <summary>
		/// For string keys, such as titles, this overload sorts naturally: "Ep 2" comes before "Ep
		/// 10", and case is ignored.
		/// </summary>
		public static Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized> Order(Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized> rootNode, Func<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>, bool> filterby, Func<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>, string> orderby, SortOrder sortOrder)
		{
			Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized> rootNodeClone = Clone.ObjectGraph(rootNode);
			ReelPlaylistMaterializedOrdering.SortChildNodesInPlace(rootNodeClone, filterby, orderby, sortOrder);

			return rootNodeClone;
		}

		/// <summary>
		/// Children with Data set to null count as archived. A null child list yields an empty
		/// sequence instead of throwing.
		/// </summary>
		private static IEnumerable<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>> OrderNodes(IEnumerable<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>> nodes, Func<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>, bool> filterby, Func<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>, string> orderby, SortOrder sortOrder)
		{
			// Only the last key is reversed by Descending. Example children: a folder "B", an
			// archived leaf "A", and leaves "Ep 10" and "Ep 2". Ascending gives B, Ep 2, Ep 10, A.
			// Descending gives B, Ep 10, Ep 2, A.
			return (sortOrder == SortOrder.Descending
				? nodes?.Where(filterby)
					?.OrderByDescending((x) => !x.IsLeaf)
					?.ThenBy((x) => x.Data?.IsArchived ?? true)
					?.ThenByDescending(orderby, StringComparer.OrdinalIgnoreCase.WithNaturalSort())
				: nodes?.Where(filterby)
					?.OrderByDescending((x) => !x.IsLeaf)
					?.ThenBy((x) => x.Data?.IsArchived ?? true)
					?.ThenBy(orderby, StringComparer.OrdinalIgnoreCase.WithNaturalSort()))
				?? Enumerable.Empty<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>>();
		}

		/// <summary>
		/// Same three-level ordering as the string version, but the final key uses the default
		/// comparer for TKey.
		/// </summary>
		private static IEnumerable<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>> OrderNodes<TKey>(IEnumerable<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>> nodes, Func<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>, bool> filterby, Func<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>, TKey> orderby, SortOrder sortOrder)
		{
			return (sortOrder == SortOrder.Descending
				? nodes?.Where(filterby)
					?.OrderByDescending((x) => !x.IsLeaf)
					?.ThenBy((x) => x.Data?.IsArchived ?? true)
					?.ThenByDescending(orderby)
				: nodes?.Where(filterby)
					?.OrderByDescending((x) => !x.IsLeaf)
					?.ThenBy((x) => x.Data?.IsArchived ?? true)
					?.ThenBy(orderby))
				?? Enumerable.Empty<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>>();
		}

		/// <summary>
		/// Filtered-out children are dropped together with their whole subtrees, because the walk
		/// never visits them.
		/// </summary>
		private static void SortChildNodesInPlace<TKey>(Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized> node, Func<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>, bool> filterby, Func<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>, TKey> orderby, SortOrder sortOrder)
		{
			if (!node.IsLeaf)
			{
				// ToList materialises the sorted sequence into a new list before the loop below
				// enumerates it. The lazy query is therefore not re-run on every access.
				node.Children = ReelPlaylistMaterializedOrdering.OrderNodes(node.Children, filterby, orderby, sortOrder)
					?.ToList() ?? new List<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>>();

				// Recursion runs after the list is replaced, so only children that passed the
				// filter are visited and sorted.
				foreach (Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized> child in node.Children)
				{
					ReelPlaylistMaterializedOrdering.SortChildNodesInPlace(child, filterby, orderby, sortOrder);
				}
			}
		}

		/// <summary>
		/// String-key counterpart of the method above. It dispatches to the natural-sort
		/// OrderNodes.
		/// </summary>
		private static void SortChildNodesInPlace(Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized> node, Func<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>, bool> filterby, Func<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>, string> orderby, SortOrder sortOrder)
		{
			if (!node.IsLeaf)
			{
				node.Children = ReelPlaylistMaterializedOrdering.OrderNodes(node.Children, filterby, orderby, sortOrder)
					?.ToList() ?? new List<Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized>>();

				foreach (Cms.Core.Models.GenericTreeNode<int, Cms.Dto.Dal.Reels.DbReelPlaylistMaterialized> child in node.Children)
				{
					ReelPlaylistMaterializedOrdering.SortChildNodesInPlace(child, filterby, orderby, sortOrder);
				}
			}
		}
	}
}
