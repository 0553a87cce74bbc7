/*
 * Loads every point's Id and ParentId in one query, then recursively groups them in memory into
 * TreeNode children under parentId.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Core.GenericTree;
using TelleRo.Cms.EF.Entities;

namespace TelleRo.Cms.Core.Extensions
{
    public static class PointExtensions
    {
        public static async Task<IEnumerable<TreeNode<Guid>>> GetSubNodeAsync(this IQueryable<point> points, Guid parentId)
        {
            var all = await points.Select(x => new { x.Id, x.ParentId }).ToListAsync();

            IEnumerable<TreeNode<Guid>> SubNodes(Guid id) => all.Where(x => x.ParentId == id)
                .Select(x => TreeNode<Guid>.Create(x.Id, SubNodes(x.Id))).ToList();

            // parentId itself is excluded and a childless id gives an empty list; ParentId values
            // must form no cycle, since recursion stops only at leaves.
            return SubNodes(parentId);
        }
    }
}
