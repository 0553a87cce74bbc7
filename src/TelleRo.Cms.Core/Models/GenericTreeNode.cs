/*
 * Tree node that keeps both its parent's key and a reference to the parent node, with Children
 * starting as an empty list. IsLeaf also treats a null Children as a leaf. Flatten lazily yields
 * the node, then each child's subtree, in depth-first pre-order, so changes to Children made
 * before enumeration show in the result.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelleRo.Cms.Core.Models
{
    public class GenericTreeNode<TKey, TData>
    {
        public GenericTreeNode(TKey id, TKey parentId, TData data, GenericTreeNode<TKey, TData> parent)
        {
            Id = id;
            ParentId = parentId;
            Data = data;
            Parent = parent;
            Children = new List<GenericTreeNode<TKey, TData>>();
        }

        public TKey Id { get; set; }

        public TKey ParentId { get; set; }

        public TData Data { get; set; }

        public GenericTreeNode<TKey, TData> Parent { get; set; }

        public List<GenericTreeNode<TKey, TData>> Children { get; set; }

        public bool IsLeaf => Children == null || Children.Count == 0;

        public IEnumerable<GenericTreeNode<TKey, TData>> Flatten()
        {
            return new[] { this }.Concat(Children.SelectMany(x => x.Flatten()));
        }
    }
}
