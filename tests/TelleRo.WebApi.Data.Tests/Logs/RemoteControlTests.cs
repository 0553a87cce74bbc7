/*
 * Covers remote control logs and update settings over three units of work. The first registers an
 * event source, stores log entries for two players and saves each player's settings. The second
 * edits p1's settings by reusing the Id the first save gave them. The third reads logs in a
 * two-day window around t0 and reads the settings back. No block saves after the repository calls,
 * so those calls must persist their own changes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.RemoteControl;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Logs
{
    public class RemoteControlTests
    {
        [Fact]
        public async Task RemoteControlLogsAndSettings()
        {
            var (p1, p2) = (Guid.NewGuid(), Guid.NewGuid());
            var sourceId = Guid.NewGuid().GetHashCode();
            // t0 has no DateTimeKind, yet the entries read back are expected with
            // DateTimeKind.Utc.
            var t0 = new DateTime(2024, 1, 1, 12, 0, 0);
            // Each entry's Data is "d" plus its code, logged the given number of minutes after t0.
            LogEntry Entry(int code, int minute) => new LogEntry { Code = code, Data = "d" + code, Level = 1, SourceId = sourceId, LoggedUtc = t0.AddMinutes(minute) };
            UpdateSettings Settings(Guid playerId, int checkMinutes, string releaseType) => new UpdateSettings
            {
                PlayerId = playerId, CheckDelay = TimeSpan.FromMinutes(checkMinutes), DownloadStart = TimeSpan.FromHours(9), DownloadEnd = TimeSpan.FromHours(23),
                UpdateStart = TimeSpan.FromHours(2), UpdateEnd = TimeSpan.FromHours(6), ReleaseType = releaseType
            };
            // first is kept because ApplySettingsAsync is expected to fill its Id, which the edit
            // below reuses.
            var first = Settings(p1, 15, "RELEASE");

            using (var uow = Db.NewUnitOfWork())
            {
                uow.coreeventsources.Add(new coreeventsource { SourceID = sourceId, Name = "rc" });
                await uow.SaveChangesAsync();
                IRemoteCtrlLogRepository rcLogs = new RemoteCtrlLogRepository(uow);
                await rcLogs.AddLogsAsync(p1, new[] { Entry(1, 0), Entry(2, 1) });
                await rcLogs.AddLogsAsync(p2, new[] { Entry(3, 5) });
                // Entry(2, 1) repeats one already stored, and the read expects codes 1, 2 and 4
                // once each.
                await rcLogs.AddLogsAsync(p1, new[] { Entry(2, 1), Entry(4, 2) });

                IRemoteControlServiceRepository service = new RemoteCtrlServiceRepository(uow);
                await service.ApplySettingsAsync(first);
                await service.ApplySettingsAsync(Settings(p2, 5, "BETA"));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var edit = Settings(p1, 30, "ALPHA");
                // Reusing first's Id makes this apply update the existing settings, which read
                // back as 30 minutes and ALPHA under the same Id.
                edit.Id = first.Id;
                await new RemoteCtrlServiceRepository(uow).ApplySettingsAsync(edit);
            }

            using (var uow = Db.NewUnitOfWork())
            {
                IRemoteCtrlLogRepository rcLogs = new RemoteCtrlLogRepository(uow);
                var logs = rcLogs.GetLogs(p1, t0.AddDays(-1), t0.AddDays(1)).OrderBy(x => x.LoggedUtc).ToList();
                Assert.Equal(new[] { (1, "d1"), (2, "d2"), (4, "d4") }, logs.Select(x => (x.Code, x.Data)));
                // SourceName comes from the event source row registered for sourceId.
                Assert.All(logs, x => Assert.Equal((p1, sourceId, "rc", DateTimeKind.Utc), (x.PlayerId, x.SourceId, x.SourceName, x.LoggedUtc.Kind)));
                Assert.Empty(rcLogs.GetLogs(Guid.NewGuid(), t0.AddDays(-1), t0.AddDays(1)));

                IRemoteControlServiceRepository service = new RemoteCtrlServiceRepository(uow);
                var s1 = await service.GetSettingsAsync(p1);
                Assert.NotEqual(Guid.Empty, first.Id);
                // The download start of 9 hours and update end of 6 hours are checked alongside
                // the edited fields.
                Assert.Equal((first.Id, p1, TimeSpan.FromMinutes(30), "ALPHA", TimeSpan.FromHours(9), TimeSpan.FromHours(6)),
                    (s1.Id, s1.PlayerId, s1.CheckDelay, s1.ReleaseType, s1.DownloadStart, s1.UpdateEnd));
                Assert.Equal("BETA", (await service.GetSettingsAsync(p2)).ReleaseType);
                // An unknown player has no settings and gets null.
                Assert.Null(await service.GetSettingsAsync(Guid.NewGuid()));
            }
        }
    }
}
