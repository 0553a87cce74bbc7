/*
 * Reads and writes client-scoped UI templates and the link rows that assign each player a
 * template, all through the Entity Framework context behind the unit of work. Lookups are filtered
 * or joined queries over the template and link sets. Each write method stages its changes and then
 * commits them with its own SaveChangesAsync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using TelleRo.Cms.EF.Entities;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class PcUiTemplateRepository : BaseRepository<PcUiTemplate>, IPcUiTemplateRepository
    {
        private readonly AppContext _context;

        public PcUiTemplateRepository(IUnitOfWork uow) : base(uow)
        {
            // All queries go through AppContext's sets, so any other unit-of-work implementation
            // gives null here and construction fails.
            _context = uow as AppContext;
            if (_context == null)
                throw new ArgumentNullException(nameof(uow));
        }

        #region IPcUiTemplateRepository members

        public async Task<PcUiTemplate[]> GetByClientIdAsync(Guid clientId)
        {
            return await _context.PcUiTemplates.Where(t => t.ClientId == clientId).ToArrayAsync();
        }

        public async Task<PcUiTemplate> GetByIdAsync(Guid clientId, int templateId)
        {
            // Returns null when no template matches this client and id, and throws if more than
            // one does.
            return await _context.PcUiTemplates.SingleOrDefaultAsync(x =>
                x.ClientId == clientId && x.Id == templateId);
        }

        public async Task<PcUiTemplate> GetTemplateByPlayerIdAsync(Guid clientId, Guid playerId)
        {
            // Filtering on ClientId makes a player linked to another client's template come back
            // as null.
            return await (from pT in _context.PcUiTemplatePlayers
                    join t in _context.PcUiTemplates
                        on pT.TemplateId equals t.Id
                    where t.ClientId == clientId && pT.PlayerId == playerId
                    select t)
                .SingleOrDefaultAsync();
        }

        /// <summary>
        /// There is no client filter here, so this returns every player linked to the template, or
        /// an empty array.
        /// </summary>
        public async Task<Guid[]> GetPlayerIdsUsingProfileByProfileIdAsync(int templateId) {
                                
            return await (from uit in _context.PcUiTemplates 
                          join puit in _context.PcUiTemplatePlayers 
                          on uit.Id equals puit.TemplateId
                          where uit.Id == templateId
                          select puit.PlayerId).ToArrayAsync();
        }

        public Task<PcUiTemplatePlayer[]> GetByPlayerIdsAsync(Guid[] playerIds)
        {
            // Contains over the array becomes an IN query, so an empty array returns no rows.
            return _context.PcUiTemplatePlayers.Where(x => playerIds.Contains(x.PlayerId)).ToArrayAsync();
        }

        public async Task SetTemplateToPlayerAsync(Guid playerId, int templateId)
        {
            var playerTemplate = await _context.PcUiTemplatePlayers.SingleOrDefaultAsync(x => x.PlayerId == playerId);
            // The link row is deleted and a new one added, so only templateId is left assigned to
            // the player.
            if (playerTemplate != null)
            {
                _context.PcUiTemplatePlayers.Remove(playerTemplate);
            }
            playerTemplate = new PcUiTemplatePlayer
            {
                PlayerId = playerId,
                TemplateId = templateId
            };
            _context.PcUiTemplatePlayers.Add(playerTemplate);
            await _context.SaveChangesAsync();
        }

        public Task BatchSetTemplateToPlayerAsync(Guid[] playerIds, int templateId)
        {
            
            // All existing links for the listed players are removed first, so after the save each
            // of them points only at templateId.
            var existedRecords = _context.PcUiTemplatePlayers.Where(pT => playerIds.Contains(pT.PlayerId)).ToArray();
            _context.PcUiTemplatePlayers.RemoveRange(existedRecords);

            var records = playerIds.Select((x) => new PcUiTemplatePlayer
            {
                PlayerId = x,
                TemplateId = templateId
            }).ToArray();
            _context.PcUiTemplatePlayers.AddRange(records);

            // One save commits the removals and the additions together.
            return _context.SaveChangesAsync();
        }

        public async Task AddPlayersRangeAsync(PcUiTemplatePlayer[] playersToAddRecords)
        {
            foreach (var playerToAdd in playersToAddRecords)
            {
                // FindAsync takes the key values in TemplateId, PlayerId order and also sees rows
                // added earlier in this loop, so pairs that already exist are skipped.
                if (await _context.PcUiTemplatePlayers.FindAsync(playerToAdd.TemplateId, playerToAdd.PlayerId) == null)
                {
                    _context.PcUiTemplatePlayers.Add(playerToAdd);
                }
            }

            await _context.SaveChangesAsync();
        }

        public Task RemovePlayersRangeAsync(PcUiTemplatePlayer[] playersToDeleteRecords)
        {
            
            // Nothing reaches the database until the save below.
            _context.PcUiTemplatePlayers.RemoveRange(playersToDeleteRecords);
            
            return _context.SaveChangesAsync();
        }

        #endregion
    }
}
