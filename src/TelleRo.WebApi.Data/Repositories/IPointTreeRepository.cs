using TelleRo.Cms.EF.Entities;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    /// <summary>
    /// Provides points tree data access.
    /// </summary>
    public interface IPointTreeRepository : IRepository<pointstree>
    {
        /// <summary>
        /// Move points tree node to another root asynchronously.
        /// </summary>
        /// <param name="pointTreeId">
        /// Node id to move.
        /// </param>
        /// <param name="newParentId">
        /// Root point id to move to.
        /// </param>
        Task ChangeNodeRootAsync(Guid pointTreeId, Guid newParentId);

        /// <summary>
        /// Gets all the points in the repository.
        /// </summary>
        IQueryable<pointstree> GetAllPoints();

        /// <summary>
        /// Gets the point by id asynchronously.
        /// </summary>
        /// <param name="pointId">
        /// Target point unique identifier.
        /// </param>
        Task<pointstree> GetPointByIdAsync(Guid pointId);

        /// <summary>
        /// Gets the points sub tree by parent point unique identifier.
        /// </summary>
        /// <param name="parentId">
        /// The parent point unique identifier.
        /// </param>
        /// <returns> Sub-tree of points. </returns>
        IQueryable<pointstree> GetPointsSubTree(Guid parentId);

        /// <summary>
        /// Gets the points tree for the specified user.
        /// </summary>
        /// <param name="userId">
        /// The target user unique identifier.
        /// </param>
        /// <returns>
        /// Tree of the points for the target user.
        /// </returns>
        pointstree GetPointsTreeForUser(Guid userId);

        /// <summary>
        /// Gets the points tree for the specified user asynchronously.
        /// </summary>
        /// <param name="userId">
        /// The target user unique identifier.
        /// </param>
        /// <returns>
        /// Tree of the points for the target user.
        /// </returns>
        Task<pointstree> GetPointsTreeForUserAsync(Guid userId);

        /// <summary>
        /// Adds the points tree.
        /// </summary>
        void PointsTreeAdd(pointstree pointstree);

        /// <summary>
        /// Remove tree node.
        /// </summary>
        /// <param name="treeNodeId">Node id to remove.</param>
        Task RemoveTreeNodeAsync(Guid treeNodeId);

        /// <summary>
        /// Renames the node.
        /// </summary>
        /// <param name="pointTreeId">The node unique identifier.</param>
        /// <param name="newName">The new name.</param>
        Task RenameNodeAsync(Guid pointTreeId, string newName);
    }
}
