/*
 * Reads and writes reel playlist folders, which are stored as a nested set where each folder's
 * Left and Right values enclose those of every folder beneath it, together with the maps that
 * place a reel playlist in a folder. Every method works through the one AppContext taken from the
 * unit of work in the constructor, so they share its change tracking. The tree readers pick a
 * starting folder (a user's home folder, a client's root or a requested id) and return it with
 * everything inside its Left to Right range, each row carrying a depth. The mapping methods either
 * add or remove one map and save at once, or group existing maps into folder-to-playlist lookups.
 */
namespace TelleRo.WebApi.Data.Repositories.Impl
{
    using TelleRo.Cms.EF.Entities.Entities.ClientHomeFolder;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;

    using TelleRo.Cms.EF.Entities;
    using AppContext = TelleRo.Cms.EF.Entities.AppContext;

    public class ReelFolderRepository : BaseRepository<ReelPlaylistFolder>, IReelFolderRepository
    {
        /// <summary>
        /// Typed view of the same unit of work, needed to reach the folder, map, account and bundle
        /// sets directly.
        /// </summary>
        private readonly AppContext _context;

        public ReelFolderRepository(IUnitOfWork uow)
            : base(uow)
        {
            // The as cast yields null both for a null unit of work and for one that is not an
            // AppContext; either way the constructor throws below.
            _context = uow as AppContext;

            if (_context == null)
            {
                throw new ArgumentNullException("_context");
            }
        }

        /// <summary>
        /// Saves straight away. SaveChangesAsync writes every pending change tracked by the shared
        /// context, not only this map, and the returned task must be awaited before the context is
        /// used again.
        /// </summary>
        public Task AddReelPlaylistToFolderAsync(ReelPlaylistFolderMap reelPlaylistFolderMap)
        {
            _context.ReelPlaylistFolderMaps.Add(reelPlaylistFolderMap);
            return _context.SaveChangesAsync();
        }

        /// <summary>
        /// Gets the user folders.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="parentId">The parent identifier. Defaults to 0 which should tell this method to get root folder.</param>
        /// <returns>List of reel playlist folder dto</returns>
        public IEnumerable<ReelPlaylistFolderDto> GetUserFolders(Guid userId, int parentId = 0)
        {
            ReelPlaylistFolder parentFolder = null;

            var userAccount = _context.UserAccounts.SingleOrDefault(x => x.Id == userId);

            var userRootFolder = _context.ReelPlaylistFolders
                .SingleOrDefault(x => x.Id == userAccount.AdvertHomeFolderId);

            if (parentId == 0)
            {
                parentFolder = userRootFolder;
                // When the account has no home folder, userRootFolder is null and this line throws
                // a NullReferenceException.
                parentId = parentFolder.Id;
            }
            else
            {
                var requestedFolder = _context.ReelPlaylistFolders.SingleOrDefault(x => x.Id == parentId);

                // A requested id that does not exist, or whose range is not inside the user's home
                // folder, falls back to the home folder. With a home of Left 10, Right 40, a
                // folder at 12..20 is accepted. One at 50..55 has Right 55 > 40, so the home
                // folder is used instead.
                if (requestedFolder == null || requestedFolder.Left < userRootFolder.Left || requestedFolder.Right > userRootFolder.Right)
                {
                    parentFolder = userRootFolder;
                    parentId = parentFolder.Id;
                }
                else
                {
                    parentFolder = requestedFolder;
                }
            }

            // Pairs each of the client's folders with every folder whose range encloses it, itself
            // included. Grouping by folder id then makes the group size its count of ancestors
            // plus one. Example: with root 1..10, child 2..5 and grandchild 3..4, the grandchild
            // is enclosed by all three, so Depth = 3 - 1 = 2. Depth counts from the top of the
            // client's tree, not from the folder asked for.
            var folders = from folder in _context.ReelPlaylistFolders
                          from parent in _context.ReelPlaylistFolders
                          where folder.ClientId == userAccount.ClientId &&
                                parent.ClientId == userAccount.ClientId &&
                                folder.Left >= parent.Left &&
                                folder.Right <= parent.Right
                          orderby folder.Left
                          group folder by folder.Id
                          into fGroup
                          select
                              new ReelPlaylistFolderDto
                              {
                                  Id = fGroup.Key,
                                  ClientId = fGroup.FirstOrDefault().ClientId,
                                  IsClientRoot = fGroup.FirstOrDefault().IsClientRoot,
                                  Left = fGroup.FirstOrDefault().Left,
                                  Right = fGroup.FirstOrDefault().Right,
                                  Name = fGroup.FirstOrDefault().Name,
                                  Depth = fGroup.Count() - 1
                              };

            // Keeps the chosen folder and its descendants. The query is deferred and only runs
            // when the caller enumerates it, so the context must still be alive at that point.
            return folders.Where(x => x.Id == parentId ||
                                      (x.Left >= parentFolder.Left && x.Right <= parentFolder.Right));
        }

        /// <summary>
        /// Gets the client folders.
        /// </summary>
        /// <param name="clientId">The client identifier.</param>
        /// <param name="parentId">The identifier for the parent folder. Defaults to 0 which tells the method to get root.</param>
        /// <returns>List of reel playlist folder dto</returns>
        public IEnumerable<ReelPlaylistFolderDto> GetClientFolders(Guid clientId, int parentId = 0)
        {
            ReelPlaylistFolder parentFolder = null;

            // Single throws unless the client has exactly one folder flagged IsClientRoot.
            if (parentId == 0)
            {
                parentFolder = _context.ReelPlaylistFolders
                    .Single(x => x.IsClientRoot
                                 && x.ClientId == clientId);
                parentId = parentFolder.Id;
            }
            else
            {
                // The folder is looked up by id alone. A missing id leaves parentFolder null, so
                // reading its Id on the next line throws.
                parentFolder = _context
                    .ReelPlaylistFolders
                    .SingleOrDefault(x => x.Id == parentId);

                parentId = parentFolder.Id;
            }

            // Same ancestor-count query as GetUserFolders, scoped to clientId directly instead of
            // through a user's account.
            var folders = from folder in _context.ReelPlaylistFolders
                          from parent in _context.ReelPlaylistFolders
                          where folder.ClientId == clientId && parent.ClientId == clientId &&
                                folder.Left >= parent.Left && folder.Right <= parent.Right
                          orderby folder.Left
                          group folder by folder.Id
                          into fGroup
                          select
                              new ReelPlaylistFolderDto
                              {
                                  Id = fGroup.Key,
                                  ClientId = fGroup.FirstOrDefault().ClientId,
                                  IsClientRoot = fGroup.FirstOrDefault().IsClientRoot,
                                  Left = fGroup.FirstOrDefault().Left,
                                  Right = fGroup.FirstOrDefault().Right,
                                  Name = fGroup.FirstOrDefault().Name,
                                  Depth = fGroup.Count() - 1
                              };

            return folders.Where(x => x.Id == parentId ||
                                      (x.Left >= parentFolder.Left && x.Right <= parentFolder.Right));
        }

        /// <summary>
        /// Depth is not set in the dto built below and keeps its default. The method returns null
        /// when no folder matches the account's AdvertHomeFolderId.
        /// </summary>
        public async Task<ReelPlaylistFolderDto> GetUserRootFolderAsync(Guid userId)
        {
            var userAccount = await _context.UserAccounts.SingleOrDefaultAsync(x => x.Id == userId);

            var result = await _context.ReelPlaylistFolders.SingleOrDefaultAsync(x => x.Id == userAccount.AdvertHomeFolderId);

            return result == null
                ? null
                : new ReelPlaylistFolderDto
                {
                    ClientId = result.ClientId,
                    Id = result.Id,
                    IsClientRoot = result.IsClientRoot,
                    Left = result.Left,
                    Right = result.Right,
                    Name = result.Name
                };
        }

        /// <summary>
        /// Gets the list by user identifier.
        /// </summary>
        /// <param name="userId">The user identifier.</param>
        /// <param name="childNodesToDelete">The child nodes to delete.</param>
        /// <returns>List of reel playlist folders</returns>
        public IQueryable<ReelPlaylistFolder> GetListByUserId(Guid userId, int[] childNodesToDelete)
        {
            var userAccount = _context.UserAccounts
                .SingleOrDefault(x => x.Id == userId);

            var userRootFolder = _context.ReelPlaylistFolders
                .SingleOrDefault(x => x.Id == userAccount.AdvertHomeFolderId);

            ReelPlaylistFolder parentFolder = userRootFolder;

            // Keeps only the ids in childNodesToDelete that belong to the user's client and lie
            // inside the user's home folder range; other ids are dropped without notice. Ordering
            // by Left puts each parent before its descendants. The query is returned unexecuted,
            // and Contains becomes an IN list in SQL.
            return _context.ReelPlaylistFolders
                .Where(folder => folder.ClientId == userAccount.ClientId &&
                                 folder.Left >= parentFolder.Left &&
                                 folder.Right <= parentFolder.Right &&
                                 childNodesToDelete.Contains(folder.Id))
                .OrderBy(folder => folder.Left);
        }

        /// <summary>
        /// Gets the reel playlist folder mapping asynchronously.
        /// </summary>
        /// <param name="reelPlaylistId">The reel playlist identifier.</param>
        /// <returns>Reel playlist folder mapping</returns>
        public Task<ReelPlaylistFolderMap> GetReelPlaylistFolderMappingAsync(Guid reelPlaylistId)
        {
            // SingleOrDefaultAsync returns null when the playlist is in no folder and throws when
            // it has more than one map. A playlist is therefore expected to sit in at most one
            // folder.
            return _context.ReelPlaylistFolderMaps
                .Where(rpfm => rpfm.ReelPlaylistId == reelPlaylistId)
                .SingleOrDefaultAsync();
        }

        public async Task<Dictionary<int, IEnumerable<Guid>>> GetReelPlaylistFolderMappingsForUserAsync(Guid userId)
        {
            // Joins maps to bundles on the playlist id, so only bundles flagged IsReel and owned
            // by userId count. It then groups by folder to map each folder id to its playlist ids.
            // Example: maps (7, A), (7, B) and (9, C) give {7: [A, B], 9: [C]}. A folder holding
            // no such playlists has no key.
            return await _context
                        .ReelPlaylistFolderMaps
                        .Join(_context.bundles,
                          rpfm => rpfm.ReelPlaylistId,
                          rp => rp.BundleID,
                          (rpfm, rp) => new { rpfm, rp })
                        .Where(joined => joined.rp.IsReel == true && joined.rp.UserId == userId)
                        .GroupBy(joined => joined.rpfm.FolderId, joined => new { FolderId = joined.rpfm.FolderId, ReelPlaylistId = joined.rpfm.ReelPlaylistId })
                        .Select(fGroup => new { Key = fGroup.Key, Value = fGroup.Select(x => x.ReelPlaylistId) })
                        .ToDictionaryAsync(x => x.Key, x => x.Value);
        }

        public async Task<Dictionary<int, IEnumerable<Guid>>> GetReelPlaylistFolderMappingsForClientAsync(Guid clientId)
        {
            // Same grouping as the user version, filtered by the bundle's ClientId instead of its
            // UserId.
            return await _context
                        .ReelPlaylistFolderMaps
                        .Join(_context.bundles,
                          rpfm => rpfm.ReelPlaylistId,
                          rp => rp.BundleID,
                          (rpfm, rp) => new { rpfm, rp })
                        .Where(joined => joined.rp.IsReel == true && joined.rp.ClientId == clientId)
                        .GroupBy(joined => joined.rpfm.FolderId, joined => new { FolderId = joined.rpfm.FolderId, ReelPlaylistId = joined.rpfm.ReelPlaylistId })
                        .Select(fGroup => new { Key = fGroup.Key, Value = fGroup.Select(x => x.ReelPlaylistId) })
                        .ToDictionaryAsync(x => x.Key, x => x.Value);
        }

        public Task RemoveFolderMapAsync(ReelPlaylistFolderMap existingReelPlaylistFolderMapping)
        {
            // The map must be tracked by this context, such as one returned by
            // GetReelPlaylistFolderMappingAsync. As with adding, the save also writes any other
            // pending change in the shared context.
            _context.ReelPlaylistFolderMaps.Remove(existingReelPlaylistFolderMapping);
            return _context.SaveChangesAsync();
        }
    }
}
