/*
 * Recursively attaches under root every node whose ParentNodeId equals root.Id, as GenericTreeNode
 * children whose Data is the node's Name.
 */
using System.Collections.Generic;
using System.Linq;
using TelleRo.Cms.Core.Models;

namespace TelleRo.Cms.Core.GenericTree
{
    public static class TreeBuilder<TKey, TData>
    {
        public static GenericTreeNode<TKey, TData> BuildGenericTree(GenericTreeNode<TKey, TData> root, TreeNode<TKey>[] nodes)
        {
            // Skipping a node whose Id equals root.Id stops a self-parented root from recursing;
            // root A with B(A), C(B), A(A) gives A→B→C.
            foreach (var node in nodes.Where(x => EqualityComparer<TKey>.Default.Equals(x.ParentNodeId, root.Id) && !EqualityComparer<TKey>.Default.Equals(x.Id, root.Id)))
            {
                // Name is cast through object, so TData must be string or a type a string converts
                // to by reference, such as object.
                root.Children.Add(BuildGenericTree(new GenericTreeNode<TKey, TData>(node.Id, node.ParentNodeId, (TData)(object)node.Name, root), nodes));
            }

            return root;
        }
    }
}
