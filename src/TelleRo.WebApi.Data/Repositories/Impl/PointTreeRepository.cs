/*
 * Reads and edits the points tree, a hierarchy of pointstree rows linked through ParentID, and
 * resolves a user's home group node. Rename and move save changes only when the node exists and
 * otherwise do nothing. PointsTreeAdd only stages an entity, so the caller must save. Removal goes
 * through the base class's unit of work rather than the context field.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class PointTreeRepository : BaseRepository<pointstree>, IPointTreeRepository
    {
        private readonly AppContext _context;

        public PointTreeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
            _context = (AppContext) unitOfWork;
        }
        
        public async Task ChangeNodeRootAsync(Guid pointTreeId, Guid newParentId)
        {
            pointstree queryResult =
                await _context.pointstrees.FirstOrDefaultAsync(n => n.PointsTreeID == pointTreeId);

            if (queryResult != null)
            {
                // Only the parent link changes, so the node's own children move along with it.
                queryResult.ParentID = newParentId;
                await _context.SaveChangesAsync();
            }
        }

        public IQueryable<pointstree> GetAllPoints()
        {
            return _context.pointstrees.Distinct();
        }

        public Task<pointstree> GetPointByIdAsync(Guid pointId)
        {
            return this._context.pointstrees.FirstOrDefaultAsync(x => x.PointsTreeID == pointId);
        }

        public IQueryable<pointstree> GetPointsSubTree(Guid parentId)
        {
            // Returns direct children only; deeper descendants need repeated calls.
            return this._context.pointstrees.Where(x => x.ParentID == parentId);
        }

        public pointstree GetPointsTreeForUser(Guid userId)
        {
            UserAccount userAccount = this._context.UserAccounts.FirstOrDefault(x => x.Id == userId);
            pointstree result = null;
            // A missing user or a user without HomeGroupId yields null without a second query.
            if (userAccount?.HomeGroupId != null)
            {
                result = this._context.pointstrees.FirstOrDefault(x => x.PointsTreeID == userAccount.HomeGroupId);
            }

            return result;
        }

        public async Task<pointstree> GetPointsTreeForUserAsync(Guid userId)
        {
            UserAccount userAccount = await this._context.UserAccounts.FirstOrDefaultAsync(x => x.Id == userId);

            // Unlike the sync version, this runs the tree query whenever the user exists, even if
            // HomeGroupId is null.
            return userAccount == null ? null : await _context.pointstrees.FirstOrDefaultAsync(x => x.PointsTreeID == userAccount.HomeGroupId);
        }

        public void PointsTreeAdd(pointstree pointstree)
        {
            // The node is only added to the context; it is written on a later SaveChanges.
            this._context.pointstrees.Add(pointstree);
        }

        public Task RemoveTreeNodeAsync(Guid treeNodeId)
        {
            // The predicate matches only the node with this id, so its children are not part of
            // this removal.
            UnitOfWork.RemoveRange<pointstree>(p => p.PointsTreeID == treeNodeId);
            return UnitOfWork.SaveChangesAsync();
        }

        public async Task RenameNodeAsync(Guid pointTreeId, string newName)
        {
            pointstree queryResult =
                await _context.pointstrees.FirstOrDefaultAsync(n => n.PointsTreeID == pointTreeId);

            if (queryResult != null)
            {
                queryResult.Name = newName;
                await _context.SaveChangesAsync();
            }
        }
    }
}
