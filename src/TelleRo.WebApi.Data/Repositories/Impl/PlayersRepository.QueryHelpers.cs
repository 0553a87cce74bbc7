namespace TelleRo.WebApi.Data.Repositories.Impl
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    using TelleRo.Cms.Auth;
    using TelleRo.Cms.Auth.Abstractions;
    using TelleRo.Cms.Auth.Security;
    using TelleRo.Cms.Core.Extensions;
    using TelleRo.Cms.Core.GenericTree;
    using TelleRo.Cms.Core.Models;
    using TelleRo.Cms.Dto.Dal;
    using TelleRo.Cms.Dto.Dal.Music.Playlists;
    using TelleRo.Cms.Dto.Dal.Players;
    using TelleRo.Cms.Dto.Dal.Tags;
    using TelleRo.Cms.EF.Entities;
    using TelleRo.Cms.Enum;
    using TelleRo.WebApi.Data.Models.Players;

    public partial class PlayersRepository : BaseRepository<player>, IPlayersRepository
    {
        private async Task<IEnumerable<DbPlayerListInfo>> ExtractViewModelsAsync(IQueryable<player> players, bool? playlists, bool readOffline = false)
        {
            // Both cutoffs below are taken from this one instant: the time_t schedule cutoff and
            // the one-hour online window.
            DateTime now = DateTime.UtcNow;
            var nowTimeT = now.ToTimeT();

            //if getting player status and playlist, then only get playlist that are still in progress and haven't ended yet
            //otherwise if getting players, then get all playlists for correct playlist name display
            IQueryable<playlistext> playlistQuery = _context.playlistexts;

            // When playlists is null, the unfiltered playlistexts set assigned above is kept, so
            // null behaves like false.
            if (playlists.HasValue)
            {
                // With true, only schedules whose End is at or after now count toward Priority.
                // For example, a schedule that ended yesterday no longer affects the ordering.
                if (playlists.Value)
                {
                    playlistQuery = from pLink in _context.playlistexts
                        where pLink.End >= nowTimeT
                        select pLink;
                }
                else
                {
                    playlistQuery = from pLink in _context.playlistexts
                        select pLink;
                }
            }
            
            //add filter to show only online players
            if (readOffline == false)
            {
                // DbFunctions.AddHours runs in SQL. With now at 12:00 UTC, only players last seen
                // at 11:00 or later stay in the query.
                players = players.Where(x => x.LastAccessed >= DbFunctions.AddHours(now, -1));
            }

            //join to default layout video and audio volume
            corezonelayout[] coreZones = await _context.corezonelayouts.ToArrayAsync();

            // GroupJoin sets Priority to the minimum Percent of the player's matching schedules,
            // or null if there are none. The Account join is inner, so players without a matching
            // account row drop out. Client and zone are left joins, so ClientName can be null. The
            // zone filter keeps players with no zone or with a zone of Type 2, and yields one row
            // for each such zone.
            var result = await (from x in
                        players.GroupJoin(playlistQuery, p => p.PlayerID, pe => pe.PlayerID, (p, pe) => new { Priority = pe.Min(n => (int?)n.Percent), p })
                        let y = x.p
                        join t in _context.Accounts on y.Account equals t.Account1
                        join c in _context.clients on y.ClientID equals c.ClientId into clientGroup
                        from c in clientGroup.DefaultIfEmpty()
                        join z in  _context.Zones on y.PlayerID equals z.AssignedTo into zoneGroup
                        from z in zoneGroup.DefaultIfEmpty()
                        where z == null || z.Type == 2
                        orderby x.Priority
                        select new
                        {                           
                            y.PlayerID,
                            y.Name,
                            y.LastAccessed,
                            y.LastPlaylistUpdate,
                            y.FileSize,
                            y.Registered,
                            y.ClientID,
                            y.CopyrightType,
                            Account = t.Name ?? "",
                            ClientName = c.Name
                        } into z
                        select new
                        {
                            z.Account,
                            z.PlayerID,
                            z.Name,
                            z.LastAccessed,
                            z.LastPlaylistUpdate,
                            z.FileSize,
                            z.Registered,
                            z.ClientID,
                            z.CopyrightType,
                            z.ClientName
                        }).ToListAsync();

            return result.Select(x => new DbPlayerListInfo
            {
                Account = x.Account,
                Id = x.PlayerID,
                Name = x.Name,
                ClientId = x.ClientID,
                ClientName = x.ClientName,
                LastAccessed = x.LastAccessed,
                LastPlaylistUpdate = x.LastPlaylistUpdate,
                FileSize = x.FileSize,
                Registered = x.Registered,
                VideoVolume = coreZones.Where(l => x.CopyrightType.HasValue && l.HC != null && x.CopyrightType == new Guid(l.HC) && l.Z == 0).Select(y => y.A).FirstOrDefault() ?? DEFAULT_VOLUME,
                AudioVolume = coreZones.Where(l => x.CopyrightType.HasValue && l.HC != null && x.CopyrightType == new Guid(l.HC) && l.Z == 1).Select(y => y.A).FirstOrDefault() ?? DEFAULT_VOLUME
            });
        }

        // #CORPORATECOPYRIGHT
        private IQueryable<player> FilterPlayersByCopyrightTypeId(IQueryable<player> players, Guid copyrightType)
        {            
            //if user copyright always return all available players
            if (copyrightType == PlaylistCopyrightTypes.User)
            {
                return players;
            }

            // If no case below matches, this freshly generated GUID stays as the only allowed
            // value, so the filter matches essentially no players.
            Guid[] copyrightTypes = { Guid.NewGuid() };
            
            // The GUID is compared in upper-case "D" format, so the case labels must stay
            // upper-case with hyphens.
            switch (copyrightType.ToString().ToUpper())
            {
                case "79F40A17-D77E-4859-A8CE-0BFE50D9715F":
                case "4418C56B-3867-45B5-8919-435B49087B50":

                    copyrightTypes = new[] { PlaylistCopyrightTypes.IxteNia, PlaylistCopyrightTypes.IxteNiaRoyalityFree };
                    break;

                case "DC5BB183-09EA-4996-AEBB-9025A971E456":
                case "73F4C1F0-325C-4B4A-857A-B3D9C41A50EE":

                    copyrightTypes = new[] { PlaylistCopyrightTypes.TelleRo };
                    break;

                case "BEC61813-9AF5-42A1-9083-F607CADB3D10":
                case "E347D5C1-8756-4E6A-BEDF-C25B744E6B6F":

                    // Same mapping shape as the previous case, with one allowed type.
                    copyrightTypes = new[] { PlaylistCopyrightTypes.TelleRoPlus };
                    break;

                case "AEC97CC3-BCE3-40BD-86D1-CFBDF9B7C1F5":
                case "32DFBE4B-3BE5-41E0-ACA9-B3224078C81F":
                case "E50E6DF7-150F-4691-B9F3-77D249F915FD":
                    copyrightTypes = new[] { PlaylistCopyrightTypes.Brasalin, PlaylistCopyrightTypes.Soltavex };
                    break;
            }

            //filter all players containing one of the corporate copyright IDs and user copyright - #CORPORATECOPYRIGHT
            players = players.Where(x => copyrightTypes.Contains(x.CopyrightType.Value));

            // The returned query is still deferred; the array is sent to SQL as an IN list when it
            // runs.
            return players;
        }

        private Guid? GetPlayerCopyrightType(Guid playerId)
        {
            player result = _context.players.SingleOrDefault(x => x.PlayerID == playerId);

            return result?.CopyrightType;
        }

        /// <summary>
        /// Matches schedules whose bundle contains a design with this URN, compared as the GUID's
        /// lower-case "D" string. Grouping by PlayerID and taking one row per group yields each
        /// player id once. The query is returned unexecuted.
        /// </summary>
        private IQueryable<Guid> GetPlayerIdsUsingTrackByTrackUrn(Guid trackId)
        {
            // Get playlists currently in use by other players using the same TrackID
            return from pex in from playlistSchedule in _context.playlistexts
                        join track in _context.coredesigns on playlistSchedule.BundleID equals track.BundleID
                        where track.URN == trackId.ToString()
                        group playlistSchedule by playlistSchedule.PlayerID
                        into pGroup
                        select pGroup.FirstOrDefault()
                    where pex != null
                    select pex.PlayerID;
        }

        /// <summary>
        /// Maps each player id to a dictionary of playlist id to location. Only properties that are
        /// published and active today, by date-only comparison against local time, are included,
        /// and only where the attribute value has no location or the property's location.
        /// </summary>
        private async Task<Dictionary<Guid, Dictionary<Guid, string>>> GetUserPlayerPlaylistMappingsAsync(IQueryable<player> players)
        {
            // Kept as a query so the Contains below becomes a subquery, not an in-memory list.
            IQueryable<Guid> playerIds = players.Select(x => x.PlayerID);

            var groupedPropertyValues = await (from attributeValue in _context.AttributeValues
                                               join property in _context.Properties
                                                   on attributeValue.PropertyId equals property.Id

                                               join playerAttribute in _context.Attributes
                                                   on attributeValue.AttributeId equals playerAttribute.Id

                                               where playerIds.Contains(playerAttribute.PlayerId)
                                                     && property.Status == (int)TypeEnums.PropertyStatus.Published

                                                     && (property.StartDate == null || DbFunctions.TruncateTime(property.StartDate) <= DateTime.Now.Date)
                                                     && (property.EndDate == null || DbFunctions.TruncateTime(property.EndDate) >= DateTime.Now.Date)

                                                     && (attributeValue.Location == null || attributeValue.Location == property.Location)
                                               select new PlayerAttributeJoin
                                               {
                                                   // The cast throws during materialization if an
                                                   // AttributeId is null.
                                                   AttributeId = (Guid)attributeValue.AttributeId,
                                                   PlayerId = playerAttribute.PlayerId,
                                                   PlaylistId = property.PlaylistId,
                                                   Location = property.Location,
                                                   Priority = attributeValue.Priority,
                                                   LastModified = attributeValue.LastModified
                                               }

                ).GroupBy(x => x.PlayerId, x => x, (key, group) => new { PlayerId = key, Attributes = group }).ToListAsync();


            // For each player, rows are grouped by location, and only the lowest Priority in that
            // location is kept. Within it, the most recently modified row supplies the playlist.
            // Example: location A has priority-1 rows modified Monday and Tuesday plus a
            // priority-2 row, so the Tuesday priority-1 row wins. The winners are ordered by
            // priority and then grouped by playlist. A playlist that wins several locations
            // therefore keeps the location whose winning priority is lowest.
            return await Task.Run(() => groupedPropertyValues.Distinct().ToDictionary(x => x.PlayerId, x => (from location in x.Attributes.GroupBy(y => y.Location, y => y, (locationKey, locationGroup) => locationGroup)
                                                                                                              from priorityGrouping in location.GroupBy(z => z.Priority, z => z, (priorityKey, priorityGrouping) => new { Priority = priorityKey, PriorityAttributes = priorityGrouping })
                                                                                                              let mostRecent = priorityGrouping.PriorityAttributes.OrderByDescending(y => y.LastModified).First()
                                                                                                              where priorityGrouping.Priority == location.Min(min => min.Priority)
                                                                                                              orderby priorityGrouping.Priority
                                                                                                              select new KeyValuePair<Guid, string>(mostRecent.PlaylistId, mostRecent.Location)).GroupBy(z => z.Key, z => z.Value, (key, group) => new { PlaylistId = key, Locations = group })
                                               .ToDictionary(y => y.PlaylistId, y => y.Locations.First())));
        }

        /// <summary>
        /// Returns the players under the user's points-tree node and all its descendants. The
        /// super-user root is used only when full is set and the access level is 42. Only in that
        /// case is the client restriction dropped; otherwise the player's ClientID must equal the
        /// user's.
        /// </summary>
        private async Task<IQueryable<player>> GetUserPlayersAsync(IUserInfo user, bool full = false)
        {
            const int AccessLevelSuperAdmin = 42;

            // Get players available to user based on point tree
            TreeNode<Guid>[] tree = await (from x in _pointTreeRepository.GetAllPoints()
                                           select new TreeNode<Guid>
                                           {
                                               // The whole points table is loaded so the subtree
                                               // can be built in memory. ParentID.Value requires
                                               // every point to have a parent id.
                                               Id = x.PointsTreeID,
                                               Name = x.Name,
                                               ParentNodeId = x.ParentID.Value
                                           }).ToArrayAsync();

            TelleRo.Cms.EF.Entities.pointstree pointsTree;
            
            // Based on nodeId, build a tree and get the flattened list of child nodes;
            GenericTreeNode<Guid, string> pointsTreeRoot;

            pointsTree = full && user.AccessLevel == AccessLevelSuperAdmin ?
                    TelleRo.Cms.EF.Entities.pointstree.GetSuperUserRootNode() :
                    await _pointTreeRepository.GetPointsTreeForUserAsync(((ISecuritySubject)user).Id);
            
            // The chosen node becomes the root that BuildGenericTree expands using the flat node
            // array.
            pointsTreeRoot = new GenericTreeNode<Guid, string>(pointsTree.PointsTreeID, pointsTree.ParentID.Value, pointsTree.Name, null);            

            // The flattened ids are materialized, so the returned query sends them to SQL as an IN
            // list.
            List<Guid> userNodes = TreeBuilder<Guid, string>.BuildGenericTree(pointsTreeRoot, tree).Flatten().Select(x => x.Id).ToList();

            // The query is returned unexecuted and can be filtered further by the caller.
            return full && user.AccessLevel == AccessLevelSuperAdmin ? _context.players.Where(x => userNodes.Contains(x.PointsTreeID.Value)) : _context.players.Where(x => userNodes.Contains(x.PointsTreeID.Value) && x.ClientID == user.ClientId);
        }

        /// <summary>
        /// Same subtree logic for a user looked up by id, always restricted to that user's client.
        /// There is no super-admin path.
        /// </summary>
        private async Task<IQueryable<player>> GetUserPlayersAsync(Guid userId)
        {
            // Get players available to user based on point tree
            TreeNode<Guid>[] tree = await (from x in _pointTreeRepository.GetAllPoints()
                                           select new TreeNode<Guid>
                                           {
                                               Id = x.PointsTreeID,
                                               Name = x.Name,
                                               ParentNodeId = x.ParentID.Value
                                           }).ToArrayAsync();

            // user is dereferenced below, so the id must belong to an existing account.
            UserAccount user = await _userRepository.GetUserByIdAsync(userId);            

            var pointsTree = await _pointTreeRepository.GetPointsTreeForUserAsync(user.Id);

            // Based on nodeId, build a tree and get the flattened list of child nodes

            var pointsTreeRoot = new GenericTreeNode<Guid, string>(pointsTree.PointsTreeID, pointsTree.ParentID.Value, pointsTree.Name, null);


            List<Guid> userNodes = TreeBuilder<Guid, string>.BuildGenericTree(pointsTreeRoot, tree).Flatten().Select(x => x.Id).ToList();
            // Deferred like the other overload; userNodes is captured by the query.
            return _context.players.Where(x => userNodes.Contains(x.PointsTreeID.Value) && x.ClientID == user.ClientId);
        }

        /// <summary>
        /// Collects tags per player id from three sources: role-based tags, each player's
        /// accomplice tag, and team entries. The combined rows are grouped by PlayerId.
        /// </summary>
        private async Task<Dictionary<Guid, List<DbTag>>> GetUserPlayerTagMappingsAsync(IQueryable<player> players)
        {
            const int SecurityIdAsPlayer = 2;

            string scriptFormat;
            // Player ids are materialized first so they can be passed as SQL parameters.
            List<Guid> playerIds = await players.Select(x => x.PlayerID).ToListAsync();
            object[] playerIdValues = playerIds.Select(x => (object)x.ToString()).ToArray();
            // Each id gets an indexed placeholder; two players give "{0},{1}". With no players the
            // IN list becomes NULL, which matches no rows.
            string playerIdPlaceholders = playerIdValues.Length == 0 ? "NULL" : string.Join(",", playerIdValues.Select((x, i) => $"{{{i}}}"));

            // Get tags associated with users based on role assignments
            // Select players
            // Join with entity role which has entityType of players
            // Join with role which has name of Users
            // Take each user/player Tag and group by them
            // Take the first entry in each group
            scriptFormat = "select DISTINCT er.EntityID as PlayerID, t.TagID, t.Name from core_role as r inner join entity_role as er on er.RoleID = r.RoleID inner join tagentities as done on DONE.TagID = r.TagID inner join tags as t on t.TagID = done.TagID where r.SecurityID = {0} and r.TagID is not null and er.EntityID IN ({1}) and er.EntityTypeID={2}";

            // string.Format fills in the security id, the entity type and the placeholder text.
            // The inserted "{0},{1}" text is not re-parsed, so SqlQuery later binds those
            // placeholders to playerIdValues.
            List<DbTag> userPlayerRoleQueryResults = _context.Database.SqlQuery<DbTag>(string.Format(scriptFormat, SecurityIdAsPlayer, playerIdPlaceholders, 2), playerIdValues).ToList();

            // Accompliced to tag is placed on the player so the mapping needs to be changed before being returned
            scriptFormat = $@"select p.PlayerID, t.TagID, t.NAME from tags t inner join player p on p.accompliceID = t.TagID where p.PlayerID IN ({playerIdPlaceholders}) and t.TagID <> '{Guid.Empty}'";

            // Here the placeholders are interpolated directly and bound to the same id values.
            List<DbTag> playerAccompliceQueryResults = _context.Database.SqlQuery<DbTag>(scriptFormat, playerIdValues).ToList();

            // Union also drops duplicates, as judged by DbTag's equality.
            List<DbTag> tagResults = userPlayerRoleQueryResults.Union(playerAccompliceQueryResults).ToList();

            List<TagEntity> teamQueryResults = new List<TagEntity>();

            // Team rows are read only when this specific player exists. They are then read for one
            // specific client.
            var whip = await _context.players.Where(x => x.PlayerID == Guid.Parse("68866afc-b15a-40a9-8b9b-efb85976b093")).FirstOrDefaultAsync();

            if (whip != null)
            {
                teamQueryResults = await _context.teams.Where(x => x.ClientId == Guid.Parse("3E4CFFCA-3A1E-41CF-971D-F4D16C44A63D")).ToListAsync();
            }

            if (teamQueryResults.Any())
            {
                foreach (var team in teamQueryResults)
                {
                    // Each team produces a separate query against the caller's player set. A team
                    // tag is added only when the team's player is in that set.
                    var teamplayer = players.Where(x => x.PlayerID == team.PlayerId).FirstOrDefault();
                    if (teamplayer != null)
                    {
                        tagResults.Add(new DbTag() { Id = team.Id, Type = "team", Name = team.Name, PlayerId = team.PlayerId });
                    }
                }
            }

            // Tags are grouped by PlayerId, so each key occurs once and ToDictionary below cannot
            // hit a duplicate key.
            var grouped = tagResults.GroupBy(x => x.PlayerId, x => x, (key, group) => new { PlayerId = key, PlayerTags = group.ToList() }).Distinct();

            // Players with no tags from any source are absent from the dictionary rather than
            // mapped to an empty list.
            return await Task.Run(() => grouped.ToDictionary(x => x.PlayerId, x => x.PlayerTags));
        }
    }
}
