/*
 * Tests the players repository built by TestUser.Repo against the database. Each test seeds rows
 * in one unit of work, then reads or writes through the repository in fresh ones, so every check
 * sees saved data. Keys come from new Guids or Rnd on each run. List results are filtered to the
 * seeded ids where other rows may share the tables. The checks span player lists and their
 * filters, settings, PC back office settings, playlists, special events, content use, layouts,
 * multiscreen, status and visitor records.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using TelleRo.Cms.Core.Extensions;
using TelleRo.Cms.Core.Models;
using TelleRo.Cms.Dto.Dal.Music.Playlists;
using TelleRo.Cms.Dto.Dal.Players.PlayerSettings;
using TelleRo.Cms.Dto.Rest.PlayerMultiscreen;
using TelleRo.Cms.Dto.Rest.Players.Settings;
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.EF.Entities.PlayerMultiscreen;
using TelleRo.WebApi.Data.Models.Players;
using TelleRo.WebApi.Data.Players.Models;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Players
{
    /// <summary>
    /// Lists, settings, playlists, usage, multiscreen, status, visitor statistics.
    /// </summary>
    public class PlayersListsAndSettingsTests
    {
        /// <summary>
        /// Shared source of per-run tag, property and orientation ids.
        /// </summary>
        private static readonly Random Rnd = new Random();

        /// <summary>
        /// Makes count active players of one client, named p0, p1 and so on, with API versions 2.0,
        /// 2.1 and so on.
        /// </summary>
        private static player[] Players(Guid clientId, int count) => Enumerable.Range(0, count)
            .Select(i => new player { PlayerID = Guid.NewGuid(), ClientID = clientId, Name = "p" + i, State = true, APIVersion = "2." + i }).ToArray();

        /// <summary>
        /// Every bundle lasts 90000 ms, which reads back as 90 seconds and as "00:01:30".
        /// </summary>
        private static Bundle Bundle(string name, Guid copyright = default(Guid)) =>
            new Bundle { BundleID = Guid.NewGuid(), Name = name, DurationMs = 90000, Video = true, Copyright = copyright, Updated = DateTime.Today, Added = DateTime.Today };

        /// <summary>
        /// Limits on Monday and Friday give days mask 34 (bit 1 plus bit 5, 2 + 32), and a start of
        /// 8 hours is stored as 28800 seconds; both are checked after saving.
        /// </summary>
        private static DbPlayerSettings Settings(bool limits, string mode) => new DbPlayerSettings
        {
            Video = new VideoSettings { Width = 1280, Height = 720, ScreenOrientation = 2 },
            Volume = new VolumeSettings { AudioVolume = 10, ReelsVolume = 20, VideoVolume = 30 },
            Fading = new FadingSettings { BgFadeIn = 2, FadeCross = 3 },
            Limits = new LimitsSettings { Enabled = limits, DayLimit = 5, TimeFrom = TimeSpan.FromHours(8), DaysOfWeek = new[] { DayOfWeek.Monday, DayOfWeek.Friday } },
            NotNotify = true,
            MultiscreenSettings = new MultiscreenSettings { MasterPlayerIPAddress = "10.0.0.1", MultiscreenMode = mode }
        };

        [Fact]
        public async Task ListPlayers()
        {
            var client = Guid.NewGuid();
            var p = Players(client, 3);
            var ids = p.Select(x => x.PlayerID).ToArray();
            var group = Guid.NewGuid().ToString();
            // p[1] points at a group row named "Group one". p[2] has a group value with no such
            // row, matched only by a "Group" property with the same value.
            p[1].Group = group;
            p[2].Group = "own group";
            long tag = Rnd.Next();
            int property = Rnd.Next(1, int.MaxValue);
            Guid php = Guid.NewGuid(), list = Guid.NewGuid(), list2 = Guid.NewGuid(), schedule = Guid.NewGuid(), copyright = Guid.NewGuid(), viewer = Guid.NewGuid();
            using (var uow = Db.NewUnitOfWork())
            {
                foreach (var x in p)
                {
                    x.LicenseKey = Guid.NewGuid();
                    uow.playerlicenses.Add(new playerlicense { LicenseKey = x.LicenseKey.Value, PlayerID = x.PlayerID, LicenseActive = true, LicenseName = "lic-" + x.Name });
                    uow.playerstatus.Add(new playerstatus { PlayerID = x.PlayerID, Status = true, DownloadStatus = 1, DownloadProcessed = 1, DownloadTotal = 4, CopyrightTypeId = x == p[0] ? copyright : (Guid?)null });
                }

                uow.players.AddRange(p);
                uow.playergroups.Add(new playergroup { GroupId = group, Name = "Group one" });
                // The exclusion is saved first, so its generated Id is set before the map row uses
                // it.
                var exclusion = uow.PlayerExclusion.Add(new PlayerExclusion { TagsId = tag, PlayerId = p[2].PlayerID });
                await uow.SaveChangesAsync();
                uow.PlayerExclusionMap.Add(new PlayerExclusionMap { PlayerExclusionId = exclusion.Id, PlayerId = p[2].PlayerID });
                // p[0] gets two playlists. list is current, and its link row ties it to the
                // schedule through the parent list.
                uow.playerhasplaylist.Add(new playerhasplaylist { PhpId = php, PlayerID = p[0].PlayerID, PlaylistID = list });
                uow.playerplaylists.Add(new playerplaylist { PlaylistID = list, PlayerId = p[0].PlayerID, Name = "list" });
                uow.playerhasplaylist.Add(new playerhasplaylist { PhpId = Guid.NewGuid(), PlayerID = p[0].PlayerID, PlaylistID = list2 });
                uow.playerplaylists.Add(new playerplaylist { PlaylistID = list2, PlayerId = p[0].PlayerID, Name = "list2" });
                uow.playercurrentplaylist.Add(new playercurrentplaylist { PlayerID = p[0].PlayerID, PlaylistId = list });
                uow.playerparentlist.Add(new playerparentlist { PhpId = php, ParentListId = schedule });
                uow.playerschedules.Add(new playerschedule { PlayerID = p[0].PlayerID, ScheduleID = Guid.NewGuid(), PlSchedID = schedule, Name = "work", Mon = true });
                // These permission rows let viewer reach p[0] through GetPlayersByUserIdAsync.
                uow.security_objects.Add(new security_objects { ObjectId = p[0].PlayerID, ParentObjectId = p[0].PlayerID });
                uow.security_user_permissions.Add(new security_user_permissions { UserId = viewer, ObjectId = p[0].PlayerID, Permission = 1 });
                uow.lookup_properties.Add(new lookup_properties { PropertyID = property, PropertyTitle = "Group" });
                uow.playerproperties.Add(new playerproperty { PLAYER_ID = p[2].PlayerID, PROPERTY_ID = property, PropertyValue = "own group" });
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                var user = new TestUser { ClientId = client };
                var full = (await repo.GetPlayersAsync(user, null, true, true, true)).Where(x => ids.Contains(x.PlayerId)).OrderBy(x => x.Name).ToArray();
                Assert.Equal(p.Select(x => x.LicenseKey.Value), full.Select(x => x.Licensing.Key));
                // p[0] has no group and gets a fixed label; p[1] gets the group row's name and
                // p[2] its own value.
                Assert.Equal(new[] { "Вся очередь", "Group one", "own group" }, full.Select(x => x.GroupName));
                // DownloadProcessed is a percentage: 1 processed of 4 total gives 25.
                Assert.Equal((25, "lic-p0", true), (full[0].DownloadProcessed, full[0].LicenseName, full[0].IsOnline));
                var playerLists = full[0].PlayerLists.OrderBy(x => x.PlayListName).ToArray();
                Assert.Equal(new[] { ("list", true), ("list2", false) }, playerLists.Select(x => (x.PlayListName, x.IsCurrent)));
                // The schedule reaches list through the playerhasplaylist row and its parent list.
                Assert.Equal(schedule, playerLists[0].Schedules.Single());
                Assert.True(full[0].Schedules.Single().PlSchedule);
                // p[2]'s exclusion carries the tag as its Id.
                Assert.Equal(tag, full[2].Exclusions.Single().Id);

                // Excluding the tag drops p[2], which holds that exclusion.
                var notExcluded = await repo.GetPlayersAsync(user, null, true, false, false, false, new[] { tag });
                Assert.Equal(new[] { "p0", "p1" }, notExcluded.Where(x => ids.Contains(x.PlayerId)).Select(x => x.Name).OrderBy(n => n));
                Assert.Equal(ids[0], (await repo.GetPlayersAsync(user, copyright)).Single(x => ids.Contains(x.PlayerId)).PlayerId);
                // With the third argument false, none of the seeded players is returned.
                Assert.DoesNotContain(await repo.GetPlayersAsync(user, null, false), x => ids.Contains(x.PlayerId));

                var byUser = (await repo.GetPlayersByUserIdAsync(viewer, null, true, true)).Single(x => ids.Contains(x.PlayerId));
                // A user with no permission rows sees none of them.
                Assert.DoesNotContain(await repo.GetPlayersByUserIdAsync(Guid.NewGuid(), null), x => ids.Contains(x.PlayerId));
                Assert.Equal((ids[0], p[0].LicenseKey.Value, "list"), (byUser.PlayerId, byUser.Licensing.Key, byUser.PlayerLists.Min(x => x.PlayListName)));
                // IsCurrent follows the current-playlist row, so only list is current.
                Assert.Equal(new[] { true, false }, byUser.PlayerLists.OrderBy(x => x.PlayListName).Select(x => x.IsCurrent));
            }
        }

        [Fact]
        public async Task ListPlayersOfTheUsersTree()
        {
            var client = Guid.NewGuid();
            Guid root = Guid.NewGuid(), child = Guid.NewGuid(), userId = Guid.NewGuid();
            var account = Guid.NewGuid().ToString();
            long tag = Rnd.Next();
            var p = Players(client, 3);
            // p[0] and p[2] sit in the child group and p[1] in the root, but p[2] belongs to
            // another client.
            p[0].PointsTreeID = child;
            p[1].PointsTreeID = root;
            p[2].PointsTreeID = child;
            p[2].ClientID = Guid.NewGuid();
            foreach (var x in p)
            {
                x.Account = account;
                x.LastAccessed = DateTime.UtcNow;
            }

            // p[1] was last seen three hours ago while the others were just seen.
            p[1].LastAccessed = DateTime.UtcNow.AddHours(-3);
            p[0].CopyrightType = PlaylistCopyrightTypes.IxteNia;
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(p);
                uow.Accounts.Add(new Account { Account1 = account, Name = "Acme" });
                uow.Clients.Add(new Client { ClientId = client, Name = "client" });
                uow.pointstrees.Add(new pointstree { PointsTreeID = root, ParentID = Guid.Empty, Name = "root" });
                uow.pointstrees.Add(new pointstree { PointsTreeID = child, ParentID = root, Name = "child" });
                // The user's home group is the root, so the tree under it takes in the child
                // group.
                uow.UserAccounts.Add(new UserAccount { Id = userId, ClientId = client, HomeGroupId = root });
                uow.PlayerTagMaps.Add(new PlayerTagMap { PlayerId = p[1].PlayerID, TagId = tag });
                // The Z 0 zone carries 55 in A, which reads back as VideoVolume; AudioVolume comes
                // back as 100.
                uow.corezonelayouts.Add(new corezonelayout { ZoneID = Guid.NewGuid(), PlayerID = p[0].PlayerID, Z = 0, HC = PlaylistCopyrightTypes.IxteNia.ToString(), A = 55 });
                uow.corezonelayouts.Add(new corezonelayout { ZoneID = Guid.NewGuid(), PlayerID = p[0].PlayerID, Z = 1 });
                // Each playlist ends a day from now. p[0] gets two and p[2], of another client,
                // gets one.
                foreach (var (x, percent) in new[] { (p[0], 1), (p[0], 2), (p[2], 1) })
                {
                    uow.playlistexts.Add(new playlistext { PlaylistID = Guid.NewGuid(), PlayerID = x.PlayerID, BundleID = Guid.NewGuid(), Percent = percent, End = DateTime.UtcNow.AddDays(1).ToTimeT() });
                }

                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                var user = new TestUser { UserId = userId, ClientId = client };
                // Online players only: p[1] was seen too long ago and p[2] is outside the client,
                // which leaves p[0].
                var online = (await repo.GetPlayersAsync(true, null, user, false)).Single();
                Assert.Equal((p[0].PlayerID, "Acme", "client", 55, 100), (online.Id, online.Account, online.ClientName, online.VideoVolume, online.AudioVolume));
                Assert.Equal("p0", (await repo.GetPlayersAsync(true, null, user, false, new Guid("79F40A17-D77E-4859-A8CE-0BFE50D9715F"), false, true)).Single().Name);
                Assert.Empty(await repo.GetPlayersAsync(true, null, user, false, Guid.Empty, false, true));
                // A user with AccessLevel 42 and the fourth argument true sees p[2], even though
                // it belongs to another client.
                Assert.Contains(await repo.GetPlayersAsync(true, null, new TestUser { UserId = userId, AccessLevel = 42 }, true, null, false, true), x => x.Id == p[2].PlayerID);
                // With the sixth argument true, both p[0] and the long-unseen p[1] are returned.
                Assert.Equal(new[] { "p0", "p1" }, (await repo.GetPlayersAsync(true, null, user, false, null, true, true)).Select(x => x.Name).OrderBy(n => n));
                Assert.Equal("p1", (await repo.GetPlayersAsync(true, new[] { tag }, user, false, PlaylistCopyrightTypes.User, false, true)).Single().Name);
                // With the first argument false, nothing is returned.
                Assert.Empty(await repo.GetPlayersAsync(false, null, user, false, null, false, true));
                // The user-id overload returns only p[0].
                Assert.Equal("p0", (await repo.GetPlayersAsync(true, null, userId)).Single().Name);
            }
        }

        [Fact]
        public async Task ReadSettings()
        {
            var client = Guid.NewGuid();
            var p = Players(client, 2);
            // The part of the name after the bar is dropped, so the media reads back as "ad".
            var media = Bundle("ad|1");
            Guid company = Guid.NewGuid(), configuration = Guid.NewGuid();
            p[1].CompanyID = company;
            p[1].ConfigurationID = configuration;
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(p);
                // p[0]'s settings are stored as JSON and read back through both getters.
                uow.playersettings.Add(new playersetting { playerid = p[0].PlayerID, Settings = JsonConvert.SerializeObject(new DbPlayerSettings { NotNotify = true, Volume = new VolumeSettings { AudioVolume = 40 } }) });
                // Two 1920-wide screens side by side in a 3840 by 1080 stack, the second starting
                // at x 1920.
                uow.corezonelayouts.Add(new corezonelayout { ZoneID = Guid.NewGuid(), PlayerID = p[1].PlayerID, StackWidth = 3840, StackHeight = 1080, Screen = 1, Width = 1920 });
                uow.corezonelayouts.Add(new corezonelayout { ZoneID = Guid.NewGuid(), PlayerID = p[1].PlayerID, StackWidth = 3840, StackHeight = 1080, Screen = 2, StartX = 1920, Width = 1920 });
                // The end date loses its time of day on read, leaving only the date.
                uow.playerlimits.Add(new playerlimit { PlayerID = p[1].PlayerID, TrialDays = 5, EndDate = new DateTime(2030, 1, 2, 10, 0, 0) });
                uow.autogreetings.Add(new autogreeting { ID = p[1].PlayerID });
                uow.playergooglecategories.Add(new playergooglecategory { PlayerID = p[1].PlayerID });
                uow.companies.Add(new company { ID = company, CompanionFactor = 3, CompanionSpeed = 4 });
                uow.bundles.Add(media);
                uow.PlayerMultiscreenMediaExtEntities.Add(new PlayerMultiscreenMediaExtEntity { PlayerMultiscreenSettingsID = p[1].PlayerID, MediaId = media.BundleID, Enabled = true, DurationSec = 15 });
                uow.playermsadsettings.Add(new playermsadsettings { MultiscreenSettingsID = p[1].PlayerID, InfoBarBackgroundColor = "#fff", MultiscreenSpan = 2 });
                // Saved before the map row so that its generated Id is available.
                var multiscreen = uow.PlayerMultiscreenSettingsEntities.Add(new PlayerMultiscreenSettingsEntity { OwnedByClientId = client, MinimumOrbitalAdSequenceDurationMinutes = 9 });
                uow.configurations.Add(new configuration { ID = configuration, InfoBarCss = "css" });
                await uow.SaveChangesAsync();
                uow.PlayerMultiscreenSettingsEntityPlayerEntityMap.Add(new PlayerMultiscreenSettingsEntityPlayerEntityMap { PlayerId = p[1].PlayerID, SettingsId = multiscreen.Id });
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                var read = await repo.GetPlayerSettingsAsync(client, p[0].PlayerID);
                Assert.Equal((true, 40), (read.NotNotify, read.Volume.AudioVolume));
                var ext = await repo.GetPlayerSettingsExtAsync(client, p[0].PlayerID);
                Assert.Equal(40, ext.Shedule.Volume.AudioVolume);
                Assert.NotNull(ext.ApiReports);
                // An unknown player gets default settings, not null.
                Assert.False((await repo.GetPlayerSettingsAsync(client, Guid.NewGuid())).NotNotify);

                var settings = new DbPlayerSettings { MultiscreenEnabled = true };
                // PopulatePlayerSettings fills the given object in place from the rows seeded for
                // p[1].
                await repo.PopulatePlayerSettings(p[1].PlayerID, settings);
                Assert.Equal((ScaleOutput.Scale, 3840, 2, 1920), (settings.ScaleOutput, settings.MultiscreenDisplay.LayoutWidth, settings.MultiscreenDisplay.Displays.Length, settings.MultiscreenDisplay.Displays[1].Left));
                // Bits 10 through 19 are set: 2^20 - 2^10 = 1047552.
                Assert.Equal(Enumerable.Range(10, 10).Sum(i => 1 << i), settings.PlayerScreenSelection);
                // The autogreeting row turns the greeting on, and the company's factor 3 and speed
                // 4 come back as companion pivot and speed.
                Assert.Equal((5, new DateTime(2030, 1, 2), true, true, 3, 4), (settings.TrialDays, settings.TrialEndDate, settings.AutoGreetingEnabled, settings.CompanionEnabled, settings.CompanionPivot, settings.CompanionSpeed));
                // DurationSec 15 comes back as the string "15".
                Assert.Equal(("ad", "15", "#fff", 2, 9, "css"), (settings.MultiscreenAdMedia.Single().MediaName, settings.MultiscreenAdMediaDurations, settings.MultiscreenAdColor, settings.MultiscreenAdSpan, settings.MinimumMediaListDurationMinutes, settings.InfoBarCss));
            }
        }

        [Fact]
        public async Task SaveSettings()
        {
            var client = Guid.NewGuid();
            var p = Players(client, 2);
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(p);
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                await repo.SetPlayerSettingsAsync(client, p[0].PlayerID, Settings(true, "Wall"));
                // The second save overwrites the first, so limits turn off. The null mode leaves
                // the stored "Wall" mode and the IP in place.
                await repo.SetPlayerSettingsAsync(client, p[0].PlayerID, Settings(false, null));
                var ext = new DbPlayerSettingsExt
                {
                    Video = new VideoSettings { ScreenOrientation = 2 }, Volume = new VolumeSettings(), Fading = new FadingSettings(), Limits = new LimitsSettings(),
                    Offline = new OfflineSettings { Enabled = true }, ReportSettings = new PlayerReportSettings { ReportEmail = " a@b.c ", ReportPlayerOfflineTimeoutMinutes = 60 },
                    RemoteScheduleControlAllowed = true
                };
                await repo.SetPlayerSettingsExtAsync(new TestUser { ClientId = client }, p[1].PlayerID, ext);
                // Saving for a player that does not exist throws InvalidOperationException.
                await Assert.ThrowsAsync<InvalidOperationException>(() => repo.SetPlayerSettingsAsync(client, Guid.NewGuid(), Settings(true, null)));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                var id0 = p[0].PlayerID;
                var id1 = p[1].PlayerID;
                // Saving builds four zones keyed by Z: 0, 1, 100 and 101.
                var zones = repo.GetPlayerLayouts(new[] { id0 }).ToDictionary(z => z.Z);
                Assert.Equal(new[] { 0, 1, 100, 101 }, zones.Keys.OrderBy(z => z));
                // Zone 0 takes the audio volume 10 and the fades. Zone 1 takes the video volume 30
                // and width 1280, and zone 100 the reels volume 20.
                Assert.Equal((10, 2, 3, 30, 1280, 20), (zones[0].Volume, zones[0].BgFadeIn, zones[0].FadeCross, zones[1].Volume, zones[1].Width, zones[100].Volume));
                var limit = uow.playerlimits.Single(l => l.PlayerID == id0);
                // LimitsEnabled 0 comes from the second save; DayLimit 5, TimeFrom 28800 and mask
                // 34 come from values both saves share.
                Assert.Equal((0, 5L, 8 * 3600, 34), (limit.LimitsEnabled, limit.DayLimit, limit.TimeFrom, limit.DaysOfWeekMask));
                // NotNotify true is stored as ReportDisabled.
                Assert.True((await repo.FindPlayerByIdAsync(p[0].PlayerID)).ReportDisabled);
                var multiscreen = uow.PlayerMultiscreenSettingsEntityPlayerEntityMap.Where(m => m.PlayerId == id0)
                    .Join(uow.PlayerMultiscreenSettingsEntities, m => m.SettingsId, s => s.Id, (m, s) => s).Single();
                Assert.Equal(("10.0.0.1", "Wall", client), (multiscreen.MasterPlayerIPAddressStr, multiscreen.MultiscreenModeId, multiscreen.OwnedByClientId));

                var data = await repo.GetPlayerDataAsync(p[1].PlayerID);
                // The offline flag and report fields come back, with the e-mail trimmed of spaces.
                Assert.Equal((true, "a@b.c", 60, true), (data.IsPlayerOffline, data.ReportEmail, data.ReportPlayerOfflineTimeoutMinutes, data.RemoteScheduleControlAllowed));
                Assert.Equal(2, uow.PlayerScreenSettings.Single(s => s.PlayerId == id1).ScreenOrientationId);
                Assert.Equal(4, repo.GetPlayerLayouts(new[] { p[1].PlayerID }).Count());
                // Two saves for p[0] and one for p[1] leave two update rows, one per player.
                Assert.Equal(2, uow.UpdatesPlayerSettings.Count(u => u.PlayerId == id0 || u.PlayerId == id1));
            }
        }

        [Fact]
        public async Task PcBackofficeSettings()
        {
            var client = Guid.NewGuid();
            var p = Players(client, 2);
            Guid id0 = p[0].PlayerID, id1 = p[1].PlayerID;
            var user = new TestUser { ClientId = client };
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(p);
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                // p[0] gets new settings, whose Id the next call shares with p[1].
                await repo.SetPlayerPcSettingsAsync(user, p[0].PlayerID, new PcBackofficeSettings { Login = "l", Password = "pw", Url = "u" });
                var first = await repo.GetPlayerPcSettingsAsync(p[0].PlayerID);
                // Passing first.Id makes p[1] use the same record and changes its login to "l2",
                // so p[0] sees "l2" as well.
                await repo.SetPlayerPcSettingsAsync(user, p[1].PlayerID, new PcBackofficeSettings { Id = first.Id, Login = "l2", Password = "pw", Url = "u" });
                Assert.Equal(p.Select(x => x.PlayerID).OrderBy(x => x), (await repo.GetPlayersUsingPcSettingsBySettingsIdAsync(first.Id)).OrderBy(x => x));
                // Without an Id, p[1] gets its own record with "l3" while p[0] keeps the shared
                // one.
                await repo.SetPlayerPcSettingsAsync(user, p[1].PlayerID, new PcBackofficeSettings { Login = "l3", Url = "u" });
                Assert.Null(await repo.GetPlayerPcSettingsAsync(Guid.NewGuid()));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                Assert.Equal(("l2", client), ((await repo.GetPlayerPcSettingsAsync(p[0].PlayerID)).Login, (await repo.GetPlayerPcSettingsAsync(p[0].PlayerID)).ClientId));
                Assert.Equal("l3", (await repo.GetPlayerPcSettingsAsync(p[1].PlayerID)).Login);
                // Three saves leave one update row per player.
                Assert.Equal(2, uow.UpdatesPcSettings.Count(u => u.PlayerId == id0 || u.PlayerId == id1));
            }
        }

        [Fact]
        public async Task SchedulePlaylists()
        {
            var client = Guid.NewGuid();
            var p = Players(client, 2);
            p[0].CopyrightType = new Guid("79F40A17-D77E-4859-A8CE-0BFE50D9715F");
            Bundle b0 = Bundle("b0"), b1 = Bundle("b1");
            var start = new DateTime(2024, 3, 4);
            // Runs from 3600 to 7200 seconds into the day on weekday mask 2. It reads back as a
            // single Monday and a start time of one hour, at percent 50.
            var schedule = new playlistext { PlaylistID = Guid.NewGuid(), PlayerID = p[0].PlayerID, BundleID = b0.BundleID, Start = start.ToTimeT(), End = start.AddDays(7).ToTimeT(), StartTimeS = 3600, EndTimeS = 7200, WeekDays = 2, Percent = 50 };
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(p);
                uow.bundles.AddRange(new[] { b0, b1 });
                uow.bundle_settings.Add(new bundle_settings { SettingsID = Guid.NewGuid(), BundleID = b0.BundleID, CopyrightType = PlaylistCopyrightTypes.User });
                uow.bundle_settings.Add(new bundle_settings { SettingsID = Guid.NewGuid(), BundleID = b1.BundleID, CopyrightType = PlaylistCopyrightTypes.TelleRo });
                uow.playlistexts.Add(schedule);
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                var data = repo.GetPlaylists(p[0].PlayerID).Single();
                Assert.Equal(("b0", TimeSpan.FromSeconds(90), (byte)2, 50), (data.Name, data.Duration, data.WeekDays, data.Percent));
                Assert.Equal(schedule.PlaylistID, (await repo.GetPlaylistsAsync(p[0].PlayerID)).Single().PlaylistID);
                Assert.Equal(schedule.Start, (await repo.GetPlayerPlaylists(p[0].PlayerID)).Single().Start);
                var rmp = repo.GetRmpPlaylistsWithSchedulesByPlayerId(p[0].PlayerID).Single();
                // TotalHours formats the 90 second bundle as "00:01:30".
                Assert.Equal((TimeSpan.FromHours(1), start, DayOfWeek.Monday, "00:01:30"), (rmp.StartTime, rmp.Start, rmp.DayOfWeeks.Single(), rmp.TotalHours));
                Assert.Single(repo.GetRmpPlaylistsWithSchedulesByPlayerId(new TestUser { ClientId = client }, p[0].PlayerID, 10));
                // A user of another client gets nothing, and so does an unknown player.
                Assert.Empty(repo.GetRmpPlaylistsWithSchedulesByPlayerId(new TestUser { ClientId = Guid.NewGuid() }, p[0].PlayerID, 10));
                Assert.Empty(repo.GetRmpPlaylistsWithSchedulesByPlayerId(Guid.NewGuid()));

                rmp.Priority = 30;
                // These two updates leave two entries, with percents 30 and 50.
                await repo.UpdatePlaylistAsync(p[0].PlayerID, rmp);
                rmp.BundleId = b1.BundleID;
                await repo.UpdatePlaylistAsync(p[0].PlayerID, rmp);
                Assert.Equal(new[] { 30, 50 }, repo.GetPlaylists(p[0].PlayerID).Select(x => x.Percent).OrderBy(x => x));

                // This removal takes effect only once SaveChangesAsync runs. The entry left has
                // percent 30, so the original id held 50.
                repo.RemovePlaylistsByPlaylistId(p[0].PlayerID, new[] { schedule.PlaylistID });
                await uow.SaveChangesAsync();
                Assert.Equal(30, repo.GetPlaylists(p[0].PlayerID).Single().Percent);
                await repo.RemovePlaylistsAsync(p[0].PlayerID);
                Assert.Empty(repo.GetPlaylists(p[0].PlayerID));

                // Repeat calls for p[0] still leave a single playlisttask row for it.
                await repo.GeneratePlaylistAsync(p[0].PlayerID);
                await repo.GeneratePlaylistAsync(p[0].PlayerID);
                await repo.GeneratePlaylistAsync(p[1].PlayerID);
                // The task table is counted with raw SQL, keyed by the player id as a string.
                Assert.Equal(1L, uow.Database.SqlQuery<long>("select count(*) from playlisttask where PlayerID = @p", new MySqlParameter("p", p[0].PlayerID.ToString())).Single());
            }
        }

        [Fact]
        public async Task SpecialEventPlaylists()
        {
            var p = Players(Guid.NewGuid(), 2);
            Guid s1 = Guid.NewGuid(), s2 = Guid.NewGuid(), playlist = Guid.NewGuid();
            Bundle allowed = Bundle("allowed", CopyRightEnumHelper.EnumToGuid(CopyrightEnum.Mankeel)), child = Bundle("child", CopyRightEnumHelper.EnumToGuid(CopyrightEnum.Child));
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(p);
                uow.playerspecialeventplaylists.Add(new playerspecialeventplaylist { PlayerId = p[0].PlayerID, specialeventplaylist = new specialeventplaylist { SpecialeventplaylistId = s1, Name = "sp1", TypeId = 2, Version = 3 } });
                // sp2 has no type or version, which read back as 0 and 0.
                uow.playerspecialeventplaylists.Add(new playerspecialeventplaylist { PlayerId = p[0].PlayerID, specialeventplaylist = new specialeventplaylist { SpecialeventplaylistId = s2, Name = "sp2" } });
                uow.bundles.AddRange(new[] { allowed, child });
                // The first assignment creates the playlist for p[0], and the second joins it by
                // id.
                uow.AssignedBundles.Add(new AssignedBundle { BundleID = allowed.BundleID, Playlist = new Playlist { ID = playlist, PlayerID = p[0].PlayerID } });
                uow.AssignedBundles.Add(new AssignedBundle { BundleID = child.BundleID, PlaylistID = playlist });
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                var special = (await repo.GetSpecialPlayListsByPlayerIdAsync(p[0].PlayerID)).OrderBy(x => x.Name).ToArray();
                Assert.Equal(new[] { ("sp1", 2, 3), ("sp2", 0, 0) }, special.Select(x => (x.Name, x.TypeId, x.Version)));
                Assert.Empty(await repo.GetSpecialPlayListsByPlayerIdAsync(p[1].PlayerID));
                var assigned = (await repo.GetPlayerSpecialEventPlaylist(p[0].PlayerID)).Single();
                // PlaylistIds holds the playlist id as a string.
                Assert.Equal((playlist.ToString(), "allowed", 90000), (assigned.PlaylistIds, assigned.PlaylistContent.Single().MediaName, assigned.PlaylistContent[0].DurationMs));
                Assert.Empty(await repo.GetPlayerSpecialEventPlaylist(Guid.NewGuid()));
            }
        }

        [Fact]
        public async Task PlayersUsingContent()
        {
            var client = Guid.NewGuid();
            var p = Players(client, 3);
            foreach (var x in p)
            {
                // Random names keep the name lookup from matching players left by other runs.
                x.Name = Guid.NewGuid().ToString();
            }

            Guid bundle = Guid.NewGuid(), reelBundle = Guid.NewGuid(), track = Guid.NewGuid(), special = Guid.NewGuid();
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(p);
                // p[0] uses the bundle twice, yet appears once in the result.
                foreach (var x in new[] { p[0], p[1], p[0] })
                {
                    uow.playlistexts.Add(new playlistext { PlaylistID = Guid.NewGuid(), PlayerID = x.PlayerID, BundleID = bundle });
                }

                uow.reels.Add(new reel { ReelRecordID = Guid.NewGuid(), PlayerID = p[2].PlayerID, BundleID = reelBundle });
                // The track sits in the bundle, so players of that bundle count as users of the
                // track.
                uow.coredesigns.Add(new CoreDesign { DesignID = Guid.NewGuid(), BundleID = bundle, URN = track.ToString() });
                uow.specialeventsplaylists.Add(new specialeventsplaylists { PlayerId = p[1].PlayerID, PlaylistId = special });
                uow.specialeventsplaylists.Add(new specialeventsplaylists { PlayerId = p[2].PlayerID, PlaylistId = special });
                uow.playerdatas.Add(new PlayerData { PlayerID = p[0].PlayerID, StoreNumber = 101, SubdivisionCode = "S1" });
                uow.playerdatas.Add(new PlayerData { PlayerID = p[1].PlayerID, StoreNumber = 102, SubdivisionCode = "S2" });
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                var both = new[] { p[0].PlayerID, p[1].PlayerID }.OrderBy(x => x);
                Assert.Equal(both, (await repo.GetPlayerIdsUsingPlaylistByPlaylistIdAsync(bundle)).OrderBy(x => x));
                Assert.Equal(p[2].PlayerID, (await repo.GetPlayerIdsUsingReelPlaylistByPlaylistIdAsync(reelBundle)).Single());
                Assert.Equal(both, (await repo.GetPlayerIdsUsingTrackByTrackUrnAsync(track)).OrderBy(x => x));
                Assert.Empty(await repo.GetPlayerIdsUsingTrackByTrackUrnAsync(Guid.NewGuid()));
                Assert.Equal(new[] { p[1].PlayerID, p[2].PlayerID }.OrderBy(x => x), repo.GetPlayerIdsUsingSpecialPlaylistByPlaylistId(special).OrderBy(x => x));

                var byName = repo.GetPlayerIdsByAttribute(client, "player-name", new[] { p[0].Name, "nobody" });
                Assert.Equal(p[0].PlayerID, byName[p[0].Name].Single());
                // A value with no match keeps its key, mapped to null.
                Assert.Null(byName["nobody"]);
                // "x" gives no entry at all, so the store-number result holds a single key.
                Assert.Equal(p[1].PlayerID, repo.GetPlayerIdsByAttribute(client, "store-number", new[] { "102", "x" }).Single().Value.Single());
                Assert.Equal(p[0].PlayerID, repo.GetPlayerIdsByAttribute(client, "subdiv-code", new[] { "S1" })["S1"].Single());
                // An unknown attribute name gives an empty map.
                Assert.Empty(repo.GetPlayerIdsByAttribute(client, "colour", new[] { "S1" }));
            }
        }

        [Fact]
        public async Task LayoutsAndMultiscreen()
        {
            var client = Guid.NewGuid();
            var p = Players(client, 2);
            Guid id0 = p[0].PlayerID, id1 = p[1].PlayerID;
            long orientation = Rnd.Next();
            string mode = Guid.NewGuid().ToString();
            Guid map = Guid.NewGuid(), settingsUid = Guid.NewGuid();
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(p);
                uow.PlayerScreenOrientations.Add(new PlayerScreenOrientation { Id = orientation, Name = "portrait" });
                uow.PlayerMultiscreenModes.Add(new PlayerMultiscreenMode { Id = mode });
                // A screen settings row with only a client id serves as the template that the
                // default zones copy.
                uow.fm_screen_settings.Add(new fm_screen_settings { client_id = client, data = "template" });
                uow.PlayerMultiscreenSettings.Add(new PlayerMultiscreenLayoutSettingsEntity { Uid = settingsUid, SettingsUid = p[0].PlayerID, ClientUid = client, MapUid = map, Data = "layout", XIP = "1.2.3.4" });
                uow.PlayerMultiscreenSettingsEntityPlayerEntityMaps.Add(new PlayerMultiscreenLayoutPlayerMap { MapUid = map, PlayerUid = p[0].PlayerID });
                await uow.SaveChangesAsync();
                // Two layout history rows for p[0]; GetPlayerMultiscreenSettings reports the later
                // one, layout 7.
                await uow.Database.ExecuteSqlCommandAsync("insert into corehistori (layout_id, player_id, changedAt) values (5, @p, '2024-01-01'), (7, @p, '2024-02-01')", new MySqlParameter("p", p[0].PlayerID.ToString()));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                Assert.Contains(repo.GetAvailablePlayerScreenOrientations(), o => o.Id == orientation && o.Name == "portrait");
                // The seeded mode id is among the listed modes.
                Assert.Contains(mode, await repo.GetMultiscreenModesAsync());

                await repo.CreateDefaultMultiscreenSettingsForPlayerAsync(client, p[0].PlayerID);
                // Calling again for p[0] adds no zones, and a client with no template gives p[1]
                // none, so four rows in all.
                await repo.CreateDefaultMultiscreenSettingsForPlayerAsync(client, p[0].PlayerID);
                await repo.CreateDefaultMultiscreenSettingsForPlayerAsync(Guid.NewGuid(), p[1].PlayerID);
                var zones = uow.fm_screen_settings.Where(s => s.player_id == id0 || s.player_id == id1).ToArray();
                Assert.Equal(new int?[] { 0, 1, 100, 101 }, zones.Select(z => z.zone_code).OrderBy(z => z));
                Assert.All(zones, z => Assert.Equal("template", z.data));

                await repo.JoinMultiscreen(p[1].PlayerID, client);
                var joined = uow.PlayerMultiscreenSettingsEntityPlayerEntityMap.Single(m => m.PlayerId == id1).SettingsId;
                await repo.JoinMultiscreen(p[1].PlayerID, client);
                // Joining twice keeps the same settings Id. AsNoTracking reads the row from the
                // database rather than the tracked copy.
                Assert.Equal(joined, uow.PlayerMultiscreenSettingsEntityPlayerEntityMap.AsNoTracking().Single(m => m.PlayerId == id1).SettingsId);
                // The joined settings start in the None mode.
                Assert.Equal(PlayerMultiscreenModeStrings.None, uow.PlayerMultiscreenSettingsEntities.Find(joined).MultiscreenModeId);

                var multiscreen = await repo.GetPlayerMultiscreenSettings(p[0].PlayerID, client);
                Assert.Equal((settingsUid, p[0].PlayerID, "layout", "1.2.3.4", 7), (multiscreen.Id, multiscreen.playerId, multiscreen.data, multiscreen.xip, multiscreen.LayoutID));
                // Another client id gives null.
                Assert.Null(await repo.GetPlayerMultiscreenSettings(p[0].PlayerID, Guid.NewGuid()));
            }
        }

        [Fact]
        public async Task Status()
        {
            var p = Players(Guid.NewGuid(), 3);
            // idle has a status row but no player row.
            var (id0, idle) = (p[0].PlayerID, Guid.NewGuid());
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(p);
                uow.playerstatus.Add(new playerstatus { PlayerID = idle });
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                // A status row with no values reads back as DownloadTotal 0.
                Assert.Equal(0, (await repo.GetPlayerStatusAsync(idle)).DownloadTotal);
                var before = (await repo.GetPlayersServiceStatusAsync()).CurrentWorkTasksCount;
                uow.playertasks.Add(new playertask { taskid = Guid.NewGuid(), statusid = (int)TaskStatusEnum.TaskInWork });
                uow.playerfiles.Add(new playerfile { FileID = Guid.NewGuid(), LocalStatus = (int)FileDownloaderStatus.Downloading });
                uow.playerfiles.Add(new playerfile { FileID = Guid.NewGuid(), ServerStatus = (int)FileDownloaderStatus.Started });
                await uow.SaveChangesAsync();
                // One in-work task, one downloading file and one started file raise the count by
                // 3.
                Assert.Equal(before + 3, (await repo.GetPlayersServiceStatusAsync()).CurrentWorkTasksCount);

                await repo.UpdateDownloadStateAsync(p[0].PlayerID, new PlayerDownloadingState { Processing = true, Downloaded = 3, Total = 10, ErrorCount = 1 });
                await repo.UpdateDownloadStateAsync(p[1].PlayerID, new PlayerDownloadingState { Downloaded = 1, Total = 2 });
                // The second update for p[1] replaces the first.
                await repo.UpdateDownloadStateAsync(p[1].PlayerID, new PlayerDownloadingState { Processing = true, Downloaded = 2, Total = 2 });
                await repo.UpdateProgramUpdatedAsync(p[0].PlayerID);
                // Two calls leave one row, whose time is checked below to be within minutes of
                // local now.
                await repo.UpdateProgramUpdatedAsync(p[0].PlayerID);
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                var s0 = await repo.GetPlayerStatusAsync(p[0].PlayerID);
                var s1 = await repo.GetPlayerStatusAsync(p[1].PlayerID);
                // Processing true is stored as DownloadStatus 1, and the counts are those of the
                // last update for each player.
                Assert.Equal((1, 3, 10, 1, 2, 2), (s0.DownloadStatus, s0.DownloadProcessed, s0.DownloadTotal, s1.DownloadStatus, s1.DownloadProcessed, s1.DownloadTotal));
                Assert.Null(await repo.GetPlayerStatusAsync(p[2].PlayerID));
                Assert.True((DateTime.Now - uow.programupdateds.Single(u => u.PlayerID == id0).Time).Duration() < TimeSpan.FromMinutes(5));

                var diagnostics = repo.GetPlayerDiagnosticsInfo(p[0].PlayerID);
                // The error count of 1 comes from the download state saved for p[0], and p[0]
                // reads as offline.
                Assert.Equal(("p0", "2.0", false, 1), (diagnostics.Name, diagnostics.ApiVersion, diagnostics.IsOnline, diagnostics.ErrorCount));
                // A player with no status gives ErrorCount 0, and an unknown id gives null.
                Assert.Equal(0, repo.GetPlayerDiagnosticsInfo(p[2].PlayerID).ErrorCount);
                Assert.Null(repo.GetPlayerDiagnosticsInfo(Guid.NewGuid()));
            }
        }

        [Fact]
        public async Task VisitorStatistics()
        {
            var p = Players(Guid.NewGuid(), 2);
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(p);
                await uow.SaveChangesAsync();
                var repo = TestUser.Repo(uow);
                // One record returns a positive value; the batch returns its count, 2.
                Assert.True(await repo.SetPlayerVisitorStatisticsAsync(new DbVisitorStatistics { PlayerId = p[0].PlayerID, Age = 30, TimeFrom = 1, TimeTo = 2 }) > 0);
                Assert.Equal(2, await repo.SetPlayerVisitorStatisticsAsync(new[] { new DbVisitorStatistics { PlayerId = p[0].PlayerID, Age = 20 }, new DbVisitorStatistics { PlayerId = p[1].PlayerID, Age = 40 } }));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                Assert.Equal(new[] { 20, 30 }, (await repo.GetPlayerVisitorStatisticsAsync(p[0].PlayerID)).Select(v => v.Age).OrderBy(a => a));
                Assert.Equal(40, (await repo.GetPlayerVisitorStatisticsAsync(p[1].PlayerID)).Single().Age);
                // An unknown player gives null, not an empty list.
                Assert.Null(await repo.GetPlayerVisitorStatisticsAsync(Guid.NewGuid()));
            }
        }
    }
}
