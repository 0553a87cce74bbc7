/*
 * Stores and queries player update records through Entity Framework. Adding and editing go through
 * the shared unit of work and save at once. The lookup lists and the filtered update search read
 * sets directly from the same unit of work viewed as an AppContext. GetUpdatesAsync narrows the
 * records filter by filter, comparing versions in memory, and returns matches newest first.
 * RemoveUpdateById only marks a record deleted on the context, so the deletion is persisted by the
 * next SaveChanges on that unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.RemoteControl;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class PlayerUpdatesRepository : BaseRepository<PlayerUpdate>, IPlayerUpdatesRepository
    {

        /// <summary>
        /// The constructor's unit of work viewed as AppContext, used for direct access to its typed
        /// sets.
        /// </summary>
        private readonly AppContext _context;
        public PlayerUpdatesRepository(IUnitOfWork uow) : base(uow)
        {
            _context = uow as AppContext;
        }

        /// <summary>
        /// Generates the new Id and writes it back into updateInfo, so the caller's DTO carries it,
        /// then saves immediately; Created is the server's local time, not a value from the DTO.
        /// </summary>
        public async Task<Guid> AddUpdateAsync(PlayerUpdateDto updateInfo)
        {
            updateInfo.Id = Guid.NewGuid();

            PlayerUpdate newUpdate = new PlayerUpdate
            {
                Id = updateInfo.Id,
                OsType = updateInfo.OsType,
                Checksum = updateInfo.Checksum,
                Created = DateTime.Now,
                Description = updateInfo.Description,
                OsArch = updateInfo.OsArch,
                Filename = updateInfo.Filename,
                OsVersion = updateInfo.OsVersion,
                PlayerType = updateInfo.PlayerType,
                ReleaseType = updateInfo.ReleaseType,
                Type = updateInfo.Type,
                Version = updateInfo.Version,
                SizeBytes = updateInfo.SizeBytes
            };

            UnitOfWork.Add(newUpdate);
            await UnitOfWork.SaveChangesAsync();

            return updateInfo.Id;
        }
        /// <summary>
        /// Overwrites the stored record's fields from updateInfo and saves; throws
        /// InvalidOperationException when no record has updateInfo.Id.
        /// </summary>
        public async Task<Guid> EditUpdateAsync(PlayerUpdateDto updateInfo)
        {
            PlayerUpdate updateToEdit = await UnitOfWork.FindAsync<PlayerUpdate>(updateInfo.Id);

            if (updateToEdit != null)
            {

                updateToEdit.Id = updateInfo.Id;
                updateToEdit.OsType = updateInfo.OsType;
                // An empty or "0" checksum is treated as not supplied, so the stored checksum is
                // kept; editing only the description with Checksum "0" leaves the old checksum in
                // place.
                if (!string.IsNullOrEmpty(updateInfo.Checksum) && updateInfo.Checksum != "0")
                {
                    updateToEdit.Checksum = updateInfo.Checksum;
                }
                // Created is reset on every edit, so an edited update moves to the top of
                // GetUpdatesAsync's newest-first ordering.
                updateToEdit.Created = DateTime.Now;
                updateToEdit.Description = updateInfo.Description;
                updateToEdit.OsArch = updateInfo.OsArch;
                updateToEdit.Filename = updateInfo.Filename;
                updateToEdit.OsVersion = updateInfo.OsVersion;
                updateToEdit.PlayerType = updateInfo.PlayerType;
                updateToEdit.Type = updateInfo.Type;
                updateToEdit.ReleaseType = updateInfo.ReleaseType;
                updateToEdit.Version = updateInfo.Version;
                updateToEdit.SizeBytes = updateInfo.SizeBytes;

                await UnitOfWork.SaveChangesAsync();

                return updateInfo.Id;
            }
            else
            {
                throw new InvalidOperationException($"Update recodrd with ID {updateInfo.Id} not found");
            }

        }

        /// <summary>
        /// Matches on Name; SingleAsync throws if no container type, or more than one, has that
        /// name.
        /// </summary>
        public Task<PlayerUpdateFileContainerType> GetContainerTypeByIdAsync(string typeId)
        {
            return _context.PlayerUpdateFileContainerTypes.SingleAsync(x => x.Name == typeId);
        }
        public Task<List<PlayerUpdateFileContainerType>> GetContainerTypesAsync()
        {
            return _context.PlayerUpdateFileContainerTypes.ToListAsync();
        }

        public Task<List<PlayerUpdateOsArch>> GetOsArchesAsync()
        {
            return _context.PlayerUpdateOsArches.ToListAsync();
        }
        public Task<List<PlayerUpdateOsType>> GetOsTypesAsync()
        {
            return _context.PlayerUpdateOsTypes.ToListAsync();
        }
        public Task<List<PlayerUpdateOsVersion>> GetOsVersionsAsync()
        {
            return _context.PlayerUpdateOsVersions.ToListAsync();
        }
        public Task<List<PlayerUpdatePlayerType>> GetPlayerTypesAsync()
        {
            return _context.PlayerUpdatePlayerTypes.ToListAsync();
        }
        public Task<List<PlayerUpdateReleaseType>> GetReleaseTypesAsync()
        {
            return _context.PlayerUpdateReleaseTypes.ToListAsync();
        }

        /// <summary>
        /// Supplied filters combine with AND, and a null or empty filter field is skipped, except
        /// ReleaseType, which always restricts the result.
        /// </summary>
        public async Task<List<PlayerUpdateDto>> GetUpdatesAsync(PlayerUpdateDtoFilter updateInfo)
        {
            var updates = _context.PlayerUpdates.AsQueryable();


            if (!string.IsNullOrEmpty(updateInfo.Checksum))
            {
                updates = updates.Where(x => x.Checksum == updateInfo.Checksum);
            }
            if (!string.IsNullOrEmpty(updateInfo.OsArch))
            {
                updates = updates.Where(x => x.OsArch == updateInfo.OsArch);
            }
            if (!string.IsNullOrEmpty(updateInfo.OsType))
            {
                updates = updates.Where(x => x.OsType == updateInfo.OsType);
            }
            if (!string.IsNullOrEmpty(updateInfo.OsVersion))
            {
                updates = updates.Where(x => x.OsVersion == updateInfo.OsVersion);
            }
            if (!string.IsNullOrEmpty(updateInfo.PlayerType))
            {
                updates = updates.Where(x => x.PlayerType == updateInfo.PlayerType);
            }
            if (!string.IsNullOrEmpty(updateInfo.Type))
            {
                updates = updates.Where(x => x.Type == updateInfo.Type);
            }
            if (!string.IsNullOrEmpty(updateInfo.Version))
            {
                // Version.Parse throws on a malformed filter value, and the dictionary below
                // parses the stored Version of every record matched so far, so a single unparsable
                // record fails the whole query.
                System.Version version = System.Version.Parse(updateInfo.Version);

                // Version ordering cannot be done in SQL, so the records matched by the earlier
                // filters are loaded and compared here; records of every release type are included
                // because the release filter is added afterwards.
                var recordVersions = await updates
                    .ToDictionaryAsync(key => key.Id, val => System.Version.Parse(val.Version));

                // Keeps versions at or above the filter: with "1.2", stored "1.10" and "1.2.0"
                // pass while "1.1.9" does not, because Version compares each part numerically.
                var newerVersionsRecordIds = recordVersions.Where(x => x.Value >= version).Select(x => x.Key);

                // The kept ids become a Contains condition, so the later filters and the
                // projection still run in the database.
                updates = updates.Where(x => newerVersionsRecordIds.Contains(x.Id));

            }
            if (!string.IsNullOrEmpty(updateInfo.ReleaseType))
            {
                // Release types are tiered. ALPHA returns alpha, beta and release builds, BETA
                // returns beta and release builds, and RELEASE or any other value returns release
                // builds only. The requested value is matched case-insensitively, but stored
                // values must be uppercase to match.
                switch (updateInfo.ReleaseType.ToUpperInvariant())
                {
                    case ("ALPHA"):
                        updates = updates.Where(x => x.ReleaseType == "ALPHA" || x.ReleaseType == "BETA" || x.ReleaseType == "RELEASE");
                        break;
                    case ("BETA"):
                        updates = updates.Where(x => x.ReleaseType == "BETA" || x.ReleaseType == "RELEASE");
                        break;
                    case ("RELEASE"):
                    default:
                        updates = updates.Where(x => x.ReleaseType == "RELEASE");
                        break;
                }
            }
            else
            {
                // With no release type requested, only release builds are returned.
                updates = updates.Where(x => x.ReleaseType == "RELEASE");
            }

            // Projects inside the query so only these columns are fetched, then sorts by Created,
            // newest first.
            return await updates.Select(x => new PlayerUpdateDto
            {
                Id = x.Id,
                OsType = x.OsType,
                Checksum = x.Checksum,
                Created = x.Created,
                Description = x.Description,
                Filename = x.Filename,
                OsArch = x.OsArch,
                Version = x.Version,
                OsVersion = x.OsVersion,
                PlayerType = x.PlayerType,
                ReleaseType = x.ReleaseType,
                Type = x.Type,
                SizeBytes = x.SizeBytes
            }).OrderByDescending(x => x.Created).ToListAsync();

        }



        /// <summary>
        /// Finds the record by id and marks it deleted; an unknown id is ignored, and nothing is
        /// saved here.
        /// </summary>
        public void RemoveUpdateById(Guid updateId)
        {
            var updateRecord = from u in _context.PlayerUpdates
                               where u.Id == updateId
                               select u;

            var fileToDeleteRecord = updateRecord.SingleOrDefault();
            if (fileToDeleteRecord != null)
            {
                _context.PlayerUpdates.Remove(fileToDeleteRecord);
            }

        }
    }
}
