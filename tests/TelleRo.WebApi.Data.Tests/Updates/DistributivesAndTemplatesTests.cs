/*
 * Covers the player distributive and schedule template repositories, each test writing in one unit
 * of work and reading back in new ones. Distributives are created, partly updated and archived,
 * and the reads check which fields an update keeps and that archived rows drop out of lookups.
 * Templates get schedules, are renamed and removed, and their schedules are copied to a player as
 * playlist rows, which the last block checks field by field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelleRo.Cms.EF.Entities.PlayerDistributives;
using TelleRo.Dto.Dal.PlayerDistributives;
using TelleRo.Dto.Dal.ScheduleTemplates;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.PlayerDistributives;
using TelleRo.WebApi.Data.Repositories.ScheduleTemplates;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Updates
{
    public class DistributivesAndTemplatesTests
    {
        [Fact]
        public void PlayerDistributives()
        {
            long first, second, platformId;
            using (var uow = Db.NewUnitOfWork())
            {
                var platform = new PlayerDistributivePlatform { Name = "android-" + Guid.NewGuid() };
                // The platform is saved first so that its generated Id is filled in before
                // distributives refer to it.
                uow.PlayerDistributivePlatforms.Add(platform);
                ((IUnitOfWork)uow).SaveChanges();
                platformId = platform.Id;

                IPlayerDistributivesRepository distributives = new PlayerDistributivesRepository(uow);
                // CreateDistributive returns the new id, which UpdateDistributiveById uses before
                // the SaveChanges below.
                first = distributives.CreateDistributive(new DbPlayerDistributive { Name = "first", PlatformId = platformId, SHA1CheckSum = "sha", PlayerDistributiveFileName = "a.apk" });
                second = distributives.CreateDistributive(new DbPlayerDistributive { Name = "second", PlatformId = platformId });

                // This update carries no checksum or file name, yet the next block still reads
                // "sha" and "a.apk", so those empty fields leave the stored values alone while
                // Name and PlayerVersion change.
                distributives.UpdateDistributiveById(first, new DbPlayerDistributive { Name = "first v2", PlatformId = platformId, PlayerVersion = "2" });
                ((IUnitOfWork)uow).SaveChanges();
                // An id with no row throws KeyNotFoundException rather than doing nothing.
                Assert.Throws<KeyNotFoundException>(() => distributives.UpdateDistributiveById(-1, new DbPlayerDistributive()));
                // No SaveChanges follows, yet the next block sees the archive flag, so this call
                // stores it itself.
                distributives.SetArchivedByDistributiveById(second, true);
            }

            using (var uow = Db.NewUnitOfWork())
            {
                IPlayerDistributivesRepository distributives = new PlayerDistributivesRepository(uow);
                var read = distributives.GetDistributiveById(first);
                Assert.Equal(("first v2", "2", "sha", "a.apk"), (read.Name, read.PlayerVersion, read.SHA1CheckSum, read.PlayerDistributiveFileName));
                // An archived distributive is hidden from both the lookup by id and the list;
                // clearing the flag below brings it back.
                Assert.Null(distributives.GetDistributiveById(second));
                var listed = distributives.GetDistributives().Select(x => x.Id).ToList();
                Assert.Contains(first, listed);
                Assert.DoesNotContain(second, listed);
                Assert.Contains(platformId, distributives.GetPlatforms().Select(x => x.Id));

                distributives.SetArchivedByDistributiveById(second, false);
                Assert.NotNull(distributives.GetDistributiveById(second));
            }
        }

        [Fact]
        public void ScheduleTemplates()
        {
            var clientId = Guid.NewGuid();
            var playerId = Guid.NewGuid();
            var playlistId = Guid.NewGuid();
            // Every schedule shares the same playlist, client, dates, hours and weekday flags and
            // differs only in Percent, so Percent identifies each one in the reads.
            DbPlaylistSchedule Schedule(int percent) => new DbPlaylistSchedule
            {
                ForPlaylistId = playlistId, OwnedByClientId = clientId, Percent = percent, Shuffle = true,
                DateStart = new DateTime(2026, 1, 1), DateEnd = new DateTime(2026, 2, 1),
                TimeStart = TimeSpan.FromHours(8), TimeEnd = TimeSpan.FromHours(20),
                WeekDays = new[] { false, true, true, true, true, true, false }
            };

            long templateId;
            using (var uow = Db.NewUnitOfWork())
            {
                IScheduleTemplateRepository templates = new ScheduleTemplateRepostory(uow);
                templateId = templates.CreateTemplate(new DbScheduleTemplate { Name = "weekdays", OwnedByClientId = clientId });
                templates.CreateTemplate(new DbScheduleTemplate { Name = "other", OwnedByClientId = clientId });
                templates.CreateSchedulesAndAddToTemplate(templateId, new[] { Schedule(50), Schedule(25) });
                templates.UpdateTemplate(templateId, "work days", clientId);
                ((IUnitOfWork)uow).SaveChanges();
                // Reading a template with another client's id throws KeyNotFoundException, while
                // GetTemplateSchedules with a wrong client, below, just returns nothing.
                Assert.Throws<KeyNotFoundException>(() => templates.GetTemplateById(templateId, Guid.NewGuid()));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                IScheduleTemplateRepository templates = new ScheduleTemplateRepostory(uow);
                Assert.Equal(new[] { "other", "work days" }, templates.GetClientScheduleTemplates(clientId).Select(x => x.Name).OrderBy(x => x));
                Assert.Equal("work days", templates.GetTemplateById(templateId, clientId).Name);
                // Sorted by Percent the list is [25, 50], so schedules[0] is the 25 schedule that
                // becomes 75 and schedules[1] is the 50 one that gets removed.
                var schedules = templates.GetTemplateSchedules(templateId, clientId).OrderBy(x => x.Percent).ToList();
                Assert.Equal(new[] { 25, 50 }, schedules.Select(x => x.Percent));
                Assert.Equal(Schedule(0).WeekDays, schedules[0].WeekDays);
                Assert.Empty(templates.GetTemplateSchedules(templateId, Guid.NewGuid()));

                schedules[0].Percent = 75;
                templates.UpdateSchedules(schedules);
                // The player copies are made from both schedules before the 50 one leaves the
                // template, which is why the player keeps 50 and 75 while the template keeps only
                // 75.
                templates.SetSchedulesToPlayer(playerId, schedules);
                templates.RemoveSchedulesById(new[] { schedules[1].Id });
                ((IUnitOfWork)uow).SaveChanges();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                IScheduleTemplateRepository templates = new ScheduleTemplateRepostory(uow);
                Assert.Equal(new[] { 75 }, templates.GetTemplateSchedules(templateId, clientId).Select(x => x.Percent));
                var playlists = uow.playlistexts.Where(x => x.PlayerID == playerId).OrderBy(x => x.Percent).ToList();
                Assert.Equal(new[] { 50, 75 }, playlists.Select(x => x.Percent));
                // Times become seconds of the day (8 h = 28800, 20 h = 72000); the weekday flags
                // become a bit mask with index i as bit i, so the true flags at indexes 1 to 5
                // give 2+4+8+16+32 = 62; the playlist id lands in BundleID.
                Assert.Equal((8 * 3600, 20 * 3600, 62, playlistId), (playlists[0].StartTimeS, playlists[0].EndTimeS, playlists[0].WeekDays, playlists[0].BundleID));

                templates.RemoveTemplate(templateId, clientId);
                ((IUnitOfWork)uow).SaveChanges();
                Assert.Equal(new[] { "other" }, templates.GetClientScheduleTemplates(clientId).Select(x => x.Name));
            }
        }
    }
}
