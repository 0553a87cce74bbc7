/*
 * Builds a deferred query of the addresses of active players that belong to the caller's client
 * and sit in the caller's part of the points tree. All points are loaded and the caller's root
 * point is expanded into a subtree, whose flattened ids then filter the players. Addresses are
 * left-joined, so a player with no address still yields one row with empty text and zero
 * coordinates.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.Core.GenericTree;
using TelleRo.Cms.Core.Models;
using TelleRo.Cms.Dto.Dal.Players;
using TelleRo.Cms.Dto.Dal.Players.PlayerSettings;
using TelleRo.Cms.EF.Entities;
using Microsoft.Extensions.Logging;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public partial class PlayersRepository : BaseRepository<player>, IPlayersRepository
    {
        public async Task<IQueryable<DbPlayerAddress>> GetPlayerAddressesAsync(IUser user)
        {
            // Every point is loaded into memory as a flat node list, so the subtree is assembled
            // in code rather than in the database.
            var tree = (await _pointTreeRepository.GetAllPoints()
                .Select(x => new TreeNode<Guid> {Id = x.PointsTreeID, Name = x.Name, ParentNodeId = x.ParentID.Value})
                .ToArrayAsync());

            var rootNode = await _pointTreeRepository.GetPointsTreeForUserAsync(user.UserId);
            // The root's ParentID must have a value, or .Value throws before any query is built.
            var rootTreeNode = new GenericTreeNode<Guid, string>(rootNode.PointsTreeID, rootNode.ParentID.Value, rootNode.Name, null);
            // The flattened ids are materialized as a list so that Contains can be sent to the
            // database as a set filter.
            var userNodes = TreeBuilder<Guid, string>.BuildGenericTree(rootTreeNode, tree)
                .Flatten().Select(x => x.Id).ToList();

            // Both filters apply, so a player in the subtree but under another client is excluded.
            var jPlayerList = _context.players.Where(x => userNodes.Contains(x.PointsTreeID.Value) && x.ClientID == user.ClientId);
            var jPlayerAddress = GetRepositoryQueryable<playeraddress>();

            // GroupJoin with DefaultIfEmpty forms a left join, so a player with two addresses
            // yields two rows. Nothing runs until the caller enumerates the result.
            return jPlayerList.GroupJoin(jPlayerAddress, player => player.PlayerID, address => address.PlayerID,
                    (player, jPlayerAddress) => new {player, jPlayerAddress})
                .Where(h => h.player.State == true)
                .SelectMany(h => h.jPlayerAddress.DefaultIfEmpty(), (h, address) => new DbPlayerAddress
                {
                    Address = address == null ? string.Empty : address.Address,
                    ContactEmail = address == null ? string.Empty : address.ContactEmail,
                    ContactName = address == null ? string.Empty : address.ContactName,
                    ContactPhone = address == null ? string.Empty : address.ContactPhone,
                    Latitude = address == null ? (double?) 0 : address.Latitude,
                    Longitude = address == null ? (double?) 0 : address.Longitude,
                    PlaceName = address == null ? string.Empty : address.PlaceName,
                    PlayerInformation = new DbPlayerInformation
                    {
                        LastSeen = h.player.LastSeen,
                        PlayerId = h.player.PlayerID,
                        PlayerName = h.player.Name,
                    },
                    Room = address.Room,
                    ParentNodeId = h.player.PointsTreeID.Value,
                });
        }
    }
}
