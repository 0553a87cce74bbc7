/*
 * Declares synchronous storage operations for player distributives: create returning a long, fetch
 * one by id or all as read-only collections, update or set an archived flag by id, and list
 * platforms.
 */
using TelleRo.Dto.Dal.PlayerDistributives;
using System.Collections.Generic;

namespace TelleRo.WebApi.Data.Repositories.PlayerDistributives
{
    public interface IPlayerDistributivesRepository
    {
        long CreateDistributive(DbPlayerDistributive dbModel);

        DbPlayerDistributive GetDistributiveById(long distributiveId);

        IReadOnlyCollection<DbPlayerDistributive> GetDistributives();

        IReadOnlyCollection<DbPlayerDistributivePlatform> GetPlatforms();

        void SetArchivedByDistributiveById(long distributiveId, bool archived);

        void UpdateDistributiveById(long distributiveId, DbPlayerDistributive dbModel);
    }
}
