/*
 * Filters and reorders a tree of advert nodes, working on a deep clone made with NClone. Order
 * clones the root and passes the copy to SortChildNodesInPlace. That method replaces each non-leaf
 * node's Children with the output of OrderNodes, then recurses into the children that remain.
 * OrderNodes drops children that fail filterby and sorts the rest: branches before leaves, then
 * non-archived before archived, then by the caller's key. String keys have their own overloads so
 * they compare case-insensitively with natural number ordering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelleRo.Cms.Core.Models;
using TelleRo.Cms.Core.Table;
using TelleRo.Cms.Dto.Dal.Adverts;
using NaturalSort.Extension;

namespace TelleRo.WebApi.Data.Repositories.Adverts {
    public static class DbAdvertOrdering {
        public static GenericTreeNode<int, DbAdvert> Order<TKey>(GenericTreeNode<int, DbAdvert> rootNode, Func<GenericTreeNode<int, DbAdvert>, bool> filterby, Func<GenericTreeNode<int, DbAdvert>, TKey> orderby, SortOrder sortOrder) {
            // Sorting reassigns Children lists, so it runs on the clone and the tree passed in
            // keeps its order.
            GenericTreeNode<int, DbAdvert> reordered = NClone.Clone.ObjectGraph(rootNode);
            SortChildNodesInPlace(reordered, filterby, orderby, sortOrder);
            return reordered;
        }
        /// <summary>
        /// Overload resolution picks this method when orderby returns a string, which gives natural
        /// ordering instead of the default comparer.
        /// </summary>
        public static GenericTreeNode<int, DbAdvert> Order(GenericTreeNode<int, DbAdvert> rootNode, Func<GenericTreeNode<int, DbAdvert>, bool> filterby, Func<GenericTreeNode<int, DbAdvert>, string> orderby, SortOrder sortOrder) {
            GenericTreeNode<int, DbAdvert> reordered = NClone.Clone.ObjectGraph(rootNode);
            SortChildNodesInPlace(reordered, filterby, orderby, sortOrder);
            return reordered;
        }

        public static void SortChildNodesInPlace<TKey>(GenericTreeNode<int, DbAdvert> node, Func<GenericTreeNode<int, DbAdvert>, bool> filterby, Func<GenericTreeNode<int, DbAdvert>, TKey> orderby, SortOrder sortOrder) {
            // A child removed by filterby takes its whole subtree with it, so filterby never sees
            // that child's descendants.
            if (node.IsLeaf) return;
            // ToList materialises the filtered order before recursion walks it. A null Children
            // list comes back empty from OrderNodes.
            node.Children = OrderNodes(node.Children, filterby, orderby, sortOrder)?.ToList() ?? new List<GenericTreeNode<int, DbAdvert>>();
            foreach (GenericTreeNode<int, DbAdvert> childNode in node.Children) SortChildNodesInPlace(childNode, filterby, orderby, sortOrder);
        }
        public static void SortChildNodesInPlace(GenericTreeNode<int, DbAdvert> node, Func<GenericTreeNode<int, DbAdvert>, bool> filterby, Func<GenericTreeNode<int, DbAdvert>, string> orderby, SortOrder sortOrder) {
            if (node.IsLeaf) return;
            node.Children = OrderNodes(node.Children, filterby, orderby, sortOrder)?.ToList() ?? new List<GenericTreeNode<int, DbAdvert>>();
            foreach (GenericTreeNode<int, DbAdvert> childNode in node.Children) SortChildNodesInPlace(childNode, filterby, orderby, sortOrder);
        }

        private static IEnumerable<GenericTreeNode<int, DbAdvert>> OrderNodes(IEnumerable<GenericTreeNode<int, DbAdvert>> nodes, Func<GenericTreeNode<int, DbAdvert>, bool> filterby, Func<GenericTreeNode<int, DbAdvert>, string> orderby, SortOrder sortOrder) {
            // With natural sort, "Ad 2" comes before "Ad 10". Descending reverses only the final
            // key, so branches still come first and archived nodes last. A node with null Data
            // counts as archived.
            if (sortOrder == SortOrder.Descending) return nodes?
                .Where(filterby)
                .OrderByDescending(x => x.IsLeaf == false)
                .ThenBy(x => x.Data?.IsArchived ?? true)
                .ThenByDescending(orderby, StringComparer.OrdinalIgnoreCase.WithNaturalSort()) ?? Enumerable.Empty<GenericTreeNode<int, DbAdvert>>();
            return nodes?.Where(filterby)
                .OrderByDescending(x => x.IsLeaf == false)
                .ThenBy(x => x.Data?.IsArchived ?? true)
                .ThenBy(orderby, StringComparer.OrdinalIgnoreCase.WithNaturalSort()) ?? Enumerable.Empty<GenericTreeNode<int, DbAdvert>>();
        }
        private static IEnumerable<GenericTreeNode<int, DbAdvert>> OrderNodes<TKey>(IEnumerable<GenericTreeNode<int, DbAdvert>> nodes, Func<GenericTreeNode<int, DbAdvert>, bool> filterby, Func<GenericTreeNode<int, DbAdvert>, TKey> orderby, SortOrder sortOrder) {
            // Non-string keys use Comparer<TKey>.Default.
            if (sortOrder == SortOrder.Descending) return nodes?.Where(filterby).OrderByDescending(x => x.IsLeaf == false).ThenBy(x => x.Data?.IsArchived ?? true).ThenByDescending(orderby) ?? Enumerable.Empty<GenericTreeNode<int, DbAdvert>>();
            return nodes?.Where(filterby).OrderByDescending(x => x.IsLeaf == false).ThenBy(x => x.Data?.IsArchived ?? true).ThenBy(orderby) ?? Enumerable.Empty<GenericTreeNode<int, DbAdvert>>();
        }
    }
}
