/*
 * Mutable tree node keyed by TKey, with Value an alias for Id. Create copies the given subnodes
 * into a new list and leaves Name and ParentNodeId at their defaults. GetAllDataNodes lazily
 * yields the node, then each child's subtree, in depth-first pre-order.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelleRo.Cms.Core.GenericTree
{
    public class TreeNode<TKey>
    {
        public TKey Id { get; set; }

        public string Name { get; set; }

        public TKey ParentNodeId { get; set; }

        public TKey Value => Id;

        public List<TreeNode<TKey>> Children { get; set; } = new List<TreeNode<TKey>>();

        public static TreeNode<TKey> Create(TKey id, IEnumerable<TreeNode<TKey>> subNodes)
        {
            return new TreeNode<TKey> { Id = id, Children = subNodes.ToList() };
        }

        public IEnumerable<TreeNode<TKey>> GetAllDataNodes()
        {
            return new[] { this }.Concat(Children.SelectMany(x => x.GetAllDataNodes()));
        }
    }
}
