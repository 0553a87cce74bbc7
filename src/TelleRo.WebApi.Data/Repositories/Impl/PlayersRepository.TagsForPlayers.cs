/*
 * Works out, for a set of players, the tags they inherit from tag sets assigned to whole groups
 * they belong to. All tag sets are loaded into memory. Each player is paired with each of their
 * groups in the database. The two are then joined in memory to give each player's tag list.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.EF.Entities.Tags;
using TelleRo.Cms.EF.Entities.UserManagement;
using TelleRo.Cms.Dto.Dal.Content;
using TelleRo.Cms.Dto.Dal.Tags;
using System.Collections.Generic;
using TelleRo.Cms.Auth;
using TelleRo.Cms.CommonExtensions;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public partial class PlayersRepository : BaseRepository<player>, IPlayersRepository
    {


        /// <summary>
        /// Returns a map from player id to tags. Players with no inherited tags get no entry, and a
        /// tag appears once for each group link that brings its set to the player.
        /// </summary>
        private async Task<Dictionary<Guid, List<DbTag>>> GetTagsForPlayers(IQueryable<player> players)
        {
            // Loaded synchronously and unfiltered; tags, their types, set info and linked groups
            // are included because the in-memory joins below read all of them.
            var tagSets = UnitOfWork.Context.tagsets
                .Include(x => x.tags)
                .Include(x => x.tags.Select(t => t.TagType))
                .Include(x => x.TagSetInfo)
                .Include(x => x.RelatedGroups.Select(g => g.group))
                .ToArray();

            // The dictionary serves as a set of distinct player and group pairs; its values are
            // unused.
            var playerGroupIds = await players
                                 .SelectMany(player => player.groups.Select(x => new { player.PlayerID, x.GroupId }))
                                 .Distinct()
                                 .ToDictionaryAsync(k => k, v => 0);

            // Each tag becomes a DbTag once, and that same instance is shared by every player who
            // receives it.
            var allTags = tagSets
                          .SelectMany(x => x.tags)
                          .Select(x => new { x.TagId, Tag = new DbTag { SetId = x.TagSetId, SetName = x.TagSetInfo.IdentificationString, TypeName = x.TagType.IdentificationString, Value = x.TagValue, CanBeEditedByAdmin = x.IsEditableByTenant } })
                          .ToDictionary(k => k.TagId, v => v.Tag);

            // Only group links with member_id 0 count, marking a set that applies to every member
            // of the group; links with any other member_id are not picked up here.
            var allSetsForPlayer = tagSets
                                    .SelectMany(x =>
                                                (from g in x.RelatedGroups
                                                 let assignedForAllGroupMembers = g.member_id == 0
                                                 where assignedForAllGroupMembers
                                                 from p in playerGroupIds
                                                 where p.Key.GroupId == g.group_id
                                                 select new
                                                 {
                                                     PlayerId = p.Key.PlayerID,
                                                     SetId = x.TagSetID
                                                 }));

            // Expands each player and set pair into that set's tags and groups the resulting DbTag
            // objects by player.
            var pickedTags = allSetsForPlayer
                             .SelectMany(x => tagSets.Where(y => y.TagSetID == x.SetId)
                                                     .SelectMany(z => z.tags.Select(tag => new { tag.TagId, x.PlayerId })))
                             .ToLookup(x => x.PlayerId, x => allTags[x.TagId]);

            return pickedTags.ToDictionary(k => k.Key, v => v.ToList());
        }
    }
}
