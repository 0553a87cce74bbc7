/*
 * Stores player distributive records directly on the EF AppContext obtained from the unit of work.
 * Creating saves at once and returns the new id. Distributive reads skip archived rows, and the
 * platform list is returned unfiltered. Archiving changes a flag and saves. UpdateDistributiveById
 * only edits the tracked entity and leaves saving to a later SaveChanges on the same context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static System.String;
using TelleRo.Cms.EF.Entities.PlayerDistributives;
using TelleRo.Dto.Dal.PlayerDistributives;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.PlayerDistributives
{
    public class PlayerDistributivesRepository : IPlayerDistributivesRepository
    {
        private readonly AppContext _context;

        public PlayerDistributivesRepository(IUnitOfWork unitOfWork)
        {
            if (unitOfWork == null)
            {
                throw new ArgumentNullException(nameof(unitOfWork));
            }
            // A unit of work that is not an AppContext raises the same ArgumentNullException as a
            // null one.
            _context = unitOfWork as AppContext ?? throw new ArgumentNullException(nameof(unitOfWork));
        }

        public long CreateDistributive(DbPlayerDistributive dbModel)
        {
            // Archived and Id are not copied, so the new row gets the entity's defaults for them.
            var entity = new PlayerDistributiveEntity
            {
                Name = dbModel.Name,
                UpdatedAt =  dbModel.UpdatedAt,
                OsVersion = dbModel.OsVersion,
                PlatformId = dbModel.PlatformId,
                PlayerDistributiveFileName = dbModel.PlayerDistributiveFileName,
                PlayerVersion = dbModel.PlayerVersion,
                ReleasedDateUtc = dbModel.ReleasedDateUtc,
                SHA1CheckSum = dbModel.SHA1CheckSum,
                UserId = dbModel.UserId,
                UserManualFileName = dbModel.UserManualFileName
            };
            _context.PlayerDistributives.Add(entity);
            // Saving before returning lets entity.Id carry the key assigned on insert.
            _context.SaveChanges();

            return entity.Id;
        }

        public DbPlayerDistributive GetDistributiveById(long distributiveId)
        {
            // Returns null for a missing or archived id, so every result it returns has Archived
            // false.
            return _context.PlayerDistributives
                .Where(pd => pd.Id == distributiveId && !pd.Archived)
                .Select(pd => new DbPlayerDistributive
                {
                    Id = pd.Id,
                    Name = pd.Name,
                    OsVersion = pd.OsVersion,
                    PlatformId = pd.PlatformId,
                    PlayerDistributiveFileName = pd.PlayerDistributiveFileName,
                    PlayerVersion = pd.PlayerVersion,
                    ReleasedDateUtc = pd.ReleasedDateUtc,
                    SHA1CheckSum = pd.SHA1CheckSum,
                    UserManualFileName = pd.UserManualFileName,
                    Archived = pd.Archived
                })
                .SingleOrDefault();
        }

        public IReadOnlyCollection<DbPlayerDistributive> GetDistributives()
        {
            // The list is built immediately and excludes archived rows.
            return _context.PlayerDistributives
                .Where(pd => !pd.Archived)
                .Select(pd => new DbPlayerDistributive
                {
                    Id = pd.Id,
                    Name = pd.Name,
                    OsVersion = pd.OsVersion,
                    PlatformId = pd.PlatformId,
                    PlayerDistributiveFileName = pd.PlayerDistributiveFileName,
                    PlayerVersion = pd.PlayerVersion,
                    ReleasedDateUtc = pd.ReleasedDateUtc,
                    SHA1CheckSum = pd.SHA1CheckSum,
                    UserManualFileName = pd.UserManualFileName,
                    Archived = pd.Archived
                })
                .ToList()
                .AsReadOnly();
        }

        public IReadOnlyCollection<DbPlayerDistributivePlatform> GetPlatforms()
        {
            // No filter is applied, so every platform row is returned.
            return _context.PlayerDistributivePlatforms
                .Select(p => new DbPlayerDistributivePlatform
                {
                    Id = p.Id,
                    Name = p.Name
                })
                .ToList()
                .AsReadOnly();
        }

        public void SetArchivedByDistributiveById(long distributiveId, bool archived)
        {
            // Only a row whose flag differs from the target is loaded. Archiving an already
            // archived row, or passing a missing id, changes nothing and throws nothing.
            var distributive = _context.PlayerDistributives
                .Where(pd => pd.Id == distributiveId && pd.Archived != archived)
                .SingleOrDefault();

            if (distributive != null)
            {
                distributive.Archived = archived;
            }
            // SaveChanges runs even when nothing changed, and it also writes any other pending
            // edits tracked by the shared context.
            _context.SaveChanges();
        }

        public void UpdateDistributiveById(long distributiveId, DbPlayerDistributive dbModel)
        {
            // Archived rows are not found here, so editing one leads to the KeyNotFoundException
            // below.
            var entity = _context.PlayerDistributives
                .Where(pd => pd.Id == distributiveId && !pd.Archived)
                .SingleOrDefault();
            if (entity != null)
            {
                entity.Name = dbModel.Name;
                entity.UpdatedAt = dbModel.UpdatedAt;
                entity.OsVersion = dbModel.OsVersion;
                entity.PlatformId = dbModel.PlatformId;
                // A null or empty file name or checksum keeps the stored value; for example, an
                // empty PlayerDistributiveFileName keeps the previous file name. All other fields
                // are overwritten, even with null.
                if (!IsNullOrEmpty(dbModel.PlayerDistributiveFileName))
                {
                    entity.PlayerDistributiveFileName = dbModel.PlayerDistributiveFileName;
                }
                if (!IsNullOrEmpty(dbModel.UserManualFileName))
                {
                    entity.UserManualFileName = dbModel.UserManualFileName;
                }
                entity.PlayerVersion = dbModel.PlayerVersion;
                entity.ReleasedDateUtc = dbModel.ReleasedDateUtc;
                if (!IsNullOrEmpty(dbModel.SHA1CheckSum))
                {
                    entity.SHA1CheckSum = dbModel.SHA1CheckSum;
                }
                entity.UserId = dbModel.UserId;
                // No SaveChanges is called here. The edits reach the database only when something
                // later calls SaveChanges on the same context, such as
                // SetArchivedByDistributiveById.
                return;
            }
            throw new KeyNotFoundException();
        }
    }
}
