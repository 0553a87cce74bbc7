using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.Core.Models;
using TelleRo.Cms.Dto.Dal.Players;
using TelleRo.Cms.EF.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public partial class PlayersRepository : BaseRepository<player>, IPlayersRepository
    {
        public async Task<IEnumerable<DbPlayerListInfo>> GetPlayersAsync(
            bool isActive,
            long[] tagIds,
            IUserInfo user,
            bool full,
            Guid? copyrightTypeId = null,
            bool playlists = false,
            bool readOffline = false)
        {
            // Starts from the players GetUserPlayersAsync returns for this user and full flag, and
            // keeps those whose State equals isActive.
            var playersQuery = (await GetUserPlayersAsync(user, full)).Where(x => x.State == isActive);

            // Tag filtering runs only when the array is non-null and holds at least one positive
            // id; a player matching any one of the tags is kept.
            if (tagIds != default && tagIds.Any(x => x > 0)) {

                // Player ids are made distinct before joining back, so a player with several
                // matching tags appears once.
                var playerIds = (from p in playersQuery
                                 join pt in _context.PlayerTagMaps on p.PlayerID equals pt.PlayerId
                                 where tagIds.Contains(pt.TagId)
                                 select p.PlayerID).Distinct();

                playersQuery = from p in playersQuery
                               join pid in playerIds on p.PlayerID equals pid
                               select p;
            }

            if (copyrightTypeId.HasValue) {

                if (copyrightTypeId.Value == default(Guid)) {

                    copyrightTypeId = Guid.NewGuid();
                }
            }

            if (copyrightTypeId.HasValue && copyrightTypeId.Value != PlaylistCopyrightTypes.User) {

                playersQuery = FilterPlayersByCopyrightTypeId(playersQuery, copyrightTypeId.Value);
            }

            return await ExtractViewModelsAsync(playersQuery, playlists, readOffline);
        }

        /// <summary>
        /// Runs the same steps keyed by a user id, and never asks for offline reading.
        /// </summary>
        public async Task<IEnumerable<DbPlayerListInfo>> GetPlayersAsync(
            bool isActive,
            long[] tagIds,
            Guid userId,
            Guid? copyrightTypeId = null,
            bool playlists = false)
        {
            var playersQuery = (await GetUserPlayersAsync(userId)).Where(x => x.State == isActive);

            if (tagIds != default && tagIds.Any(x => x > 0)) {

                var playerIds = (from p in playersQuery
                                 join pt in _context.PlayerTagMaps on p.PlayerID equals pt.PlayerId
                                 where tagIds.Contains(pt.TagId)
                                 select p.PlayerID).Distinct();

                playersQuery = from p in playersQuery
                               join pid in playerIds on p.PlayerID equals pid
                               select p;
            }

            if (copyrightTypeId.HasValue) {

                if (copyrightTypeId.Value == default(Guid)) {

                    copyrightTypeId = Guid.NewGuid();
                }
            }

            if (copyrightTypeId.HasValue && copyrightTypeId.Value != PlaylistCopyrightTypes.User) {

                playersQuery = FilterPlayersByCopyrightTypeId(playersQuery, copyrightTypeId.Value);
            }

            var result = await ExtractViewModelsAsync(playersQuery, playlists, false);

            // Distinct relies on the equality defined for DbPlayerListInfo.
            return result.Distinct();
        }
    }
}
