/*
 * Records, looks up and deletes per-player bans on a design identified by a URN string, using the
 * base repository for the actual adds and removes. The database context comes from the unit of
 * work passed in. Each add method first queries existing rows, so a (player, URN) pair already
 * stored is not inserted again.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class DesignsBannedRepository : BaseRepository<designsbanned>, IDesignsBannedRepository
    {
        private readonly AppContext _context;

        public DesignsBannedRepository(IUnitOfWork uow)
            : base(uow)
        {
            // Requires uow to be an AppContext; otherwise _context is null and every query here
            // fails.
            _context = uow as AppContext;
        }

        public async Task AddAsync(string urn, Guid playerId)
        {
            if (await _context.designsbanneds.AnyAsync(x => x.PlayerID == playerId && x.URN == urn)) return;

            await AddAsync(new designsbanned
            {
                PlayerID = playerId,
                URN = urn
            });
        }

        public async Task AddAsync(string urn, Guid[] playerIds)
        {
            var bannedPlayerIds = await _context.designsbanneds
                .Where(x => x.URN == urn)
                .Select(x => x.PlayerID)
                .ToArrayAsync();

            // Except also collapses duplicates in playerIds: with [A, A, B] and A already banned,
            // only one row, for B, is added.
            var entriesToAdd = playerIds.Except(bannedPlayerIds).Select(x => new designsbanned
            {
                PlayerID = x,
                URN = urn
            });

            await AddRangeAsync(entriesToAdd);
        }

        /// <summary>
        /// Bans the design for every other player that shares a client ID with playerId, skipping
        /// those already banned; if playerId matches no player, nothing is added.
        /// </summary>
        public Task AddExpceptPlayerAsync(string urn, Guid playerId)
        {
            var clientIds = _context.players.Where(x => x.PlayerID == playerId).Select(x => x.ClientID);
            var selectedBanned = _context.players.Where(x => clientIds.Contains(x.ClientID) && x.PlayerID != playerId)
                .Where(player => !_context.designsbanneds.Any(x => x.URN == urn && x.PlayerID == player.PlayerID));

            // Projecting to an anonymous type and calling ToArray runs the query in the database,
            // and the entities are then built in memory, since LINQ to Entities cannot construct
            // an entity type inside a query.
            var itemsToAdd = selectedBanned.Select(x => new
            {
                x.PlayerID
            })
                .ToArray()
            .Select(x => new designsbanned
            {
                PlayerID = x.PlayerID,
                URN = urn
            });

            return AddRangeAsync(itemsToAdd);
        }

        public designsbanned Get(string urn, Guid playerId)
        {
            return _context.designsbanneds.FirstOrDefault(x => x.PlayerID == playerId && x.URN == urn);
        }

        public IEnumerable<designsbanned> GetBans(string urn, Guid[] playerIds)
        {
            // The result is a deferred query that runs only when enumerated.
            return _context.designsbanneds.Where(banned => banned.URN == urn && playerIds.Contains(banned.PlayerID));
        }

        public async Task RemoveAsync(string urn, Guid[] playerIds)
        {
            var bannedEntries = await _context.designsbanneds
                .Where(banned => playerIds.Contains(banned.PlayerID) && banned.URN == urn)
                .ToListAsync();

            await RemoveRangeAsync(bannedEntries);
        }
    }
}
