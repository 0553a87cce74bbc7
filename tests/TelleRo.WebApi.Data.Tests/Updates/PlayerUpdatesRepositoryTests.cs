/*
 * Tests publishing, editing, filtering and removing player updates, plus the lookup lists that
 * describe them. Each test uses a player type or name with a fresh Guid, so filters and Contains
 * checks only meet its own rows. Three updates at versions 1, 2 and 3 with release types RELEASE,
 * BETA and ALPHA are written first, then filtered by release type and version in a new unit of
 * work.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.RemoteControl;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Updates
{
    public class PlayerUpdatesRepositoryTests
    {
        /// <summary>
        /// Fills the fields the tests compare or filter on; Id is left unset, so only the edit
        /// below names an existing row.
        /// </summary>
        private static PlayerUpdateDto Update(string playerType, string version, string releaseType) => new PlayerUpdateDto
        {
            PlayerType = playerType, Version = version, ReleaseType = releaseType, OsType = "linux", Checksum = "abc", Filename = "player.zip", SizeBytes = 10
        };

        [Fact]
        public async Task PublishEditFilterAndRemoveUpdates()
        {
            var playerType = "type-" + Guid.NewGuid();
            Guid release1, beta2, alpha3;
            using (var uow = Db.NewUnitOfWork())
            {
                IPlayerUpdatesRepository updates = new PlayerUpdatesRepository(uow);
                release1 = await updates.AddUpdateAsync(Update(playerType, "1.0.0", "RELEASE"));
                beta2 = await updates.AddUpdateAsync(Update(playerType, "2.0.0", "BETA"));
                alpha3 = await updates.AddUpdateAsync(Update(playerType, "3.0.0", "ALPHA"));

                var edit = Update(playerType, "1.5.0", "RELEASE");
                edit.Id = release1;
                // The read below expects the checksum to stay "abc", so this "0" does not replace
                // it, while Version and Description do change.
                edit.Checksum = "0";
                edit.Description = "edited";
                Assert.Equal(release1, await updates.EditUpdateAsync(edit));
                // An update whose Id was never set matches no row, and editing it throws
                // InvalidOperationException.
                await Assert.ThrowsAsync<InvalidOperationException>(() => updates.EditUpdateAsync(Update(playerType, "1.0.0", "RELEASE")));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                IPlayerUpdatesRepository updates = new PlayerUpdatesRepository(uow);
                // With no release type given, only the RELEASE row comes back, and it is the
                // edited one.
                var edited = (await updates.GetUpdatesAsync(new PlayerUpdateDtoFilter { PlayerType = playerType })).Single();
                Assert.Equal((release1, "1.5.0", "abc", "edited"), (edited.Id, edited.Version, edited.Checksum, edited.Description));

                // Lower-case "beta" returns the BETA row and the RELEASE row, so the match ignores
                // case and also takes in RELEASE.
                var beta = await updates.GetUpdatesAsync(new PlayerUpdateDtoFilter { PlayerType = playerType, ReleaseType = "beta" });
                Assert.Equal(new[] { beta2, release1 }.OrderBy(x => x), beta.Select(x => x.Id).OrderBy(x => x));
                // ALPHA with version 2.0 yields the 3.0.0 alpha and the 2.0.0 beta, while the
                // 1.5.0 release drops out, so Version acts as a lower bound.
                var alphaFrom2 = await updates.GetUpdatesAsync(new PlayerUpdateDtoFilter { PlayerType = playerType, ReleaseType = "ALPHA", Version = "2.0" });
                Assert.Equal(new[] { alpha3, beta2 }.OrderBy(x => x), alphaFrom2.Select(x => x.Id).OrderBy(x => x));
                // None of the updates set OsArch, so filtering on one matches nothing.
                Assert.Empty(await updates.GetUpdatesAsync(new PlayerUpdateDtoFilter { PlayerType = playerType, OsArch = "arm" }));

                updates.RemoveUpdateById(beta2);
                // Removing an unknown id raises no error, and the removal of beta2 is saved by the
                // SaveChangesAsync that follows.
                updates.RemoveUpdateById(Guid.NewGuid());
                await ((IUnitOfWork)uow).SaveChangesAsync();
                Assert.Null(await updates.FindAsync(beta2));
            }
        }

        [Fact]
        public async Task LookUpLists()
        {
            var name = "zip-" + Guid.NewGuid();
            // One unit of work, disposed at the end of the method, seeds every lookup table with
            // the same unique name and reads each back.
            using var uow = Db.NewUnitOfWork();
            uow.PlayerUpdateFileContainerTypes.Add(new PlayerUpdateFileContainerType { Name = name });
            uow.PlayerUpdateOsArches.Add(new PlayerUpdateOsArch { Name = name });
            uow.PlayerUpdateOsTypes.Add(new PlayerUpdateOsType { Name = name });
            uow.PlayerUpdateOsVersions.Add(new PlayerUpdateOsVersion { Name = name });
            uow.PlayerUpdatePlayerTypes.Add(new PlayerUpdatePlayerType { Name = name });
            uow.PlayerUpdateReleaseTypes.Add(new PlayerUpdateReleaseType { Name = name });
            await uow.SaveChangesAsync();

            IPlayerUpdatesRepository updates = new PlayerUpdatesRepository(uow);
            Assert.Equal(name, (await updates.GetContainerTypeByIdAsync(name)).Name);
            Assert.Contains(name, (await updates.GetContainerTypesAsync()).Select(x => x.Name));
            Assert.Contains(name, (await updates.GetOsArchesAsync()).Select(x => x.Name));
            Assert.Contains(name, (await updates.GetOsTypesAsync()).Select(x => x.Name));
            Assert.Contains(name, (await updates.GetOsVersionsAsync()).Select(x => x.Name));
            Assert.Contains(name, (await updates.GetPlayerTypesAsync()).Select(x => x.Name));
            Assert.Contains(name, (await updates.GetReleaseTypesAsync()).Select(x => x.Name));
            // Unlike the list reads, fetching a container type by an unknown name throws
            // InvalidOperationException; the name serves as the key here.
            await Assert.ThrowsAsync<InvalidOperationException>(() => updates.GetContainerTypeByIdAsync("none-" + name));
        }
    }
}
