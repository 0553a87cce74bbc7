/*
 * These xUnit tests drive a player repository against a real database through units of work from
 * Db.NewUnitOfWork. Each test seeds rows in one unit of work and saves them. It then opens a fresh
 * unit of work and reads back through TestUser.Repo, so assertions see stored rows rather than
 * entities already tracked in memory. Every test makes its own Guids and random pins, and where a
 * query can return more rows, results are narrowed to the test's own player ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.Core.Extensions;
using TelleRo.Cms.EF.Entities;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Players
{
    /// <summary>
    /// Register, find, access, licences, addresses, change and remove players.
    /// </summary>
    public class PlayersRegistrationTests
    {
        /// <summary>
        /// Shared source of pins and integer ids. Next(1, int.MaxValue) excludes its upper bound,
        /// so the value is never 0; pin 0 is rejected in FindPlayers.
        /// </summary>
        private static readonly Random Rnd = new Random();

        /// <summary>
        /// Builds an active player whose HardwareID is derived from the name, e.g. "p1" gives
        /// "hw-p1", the value asserted later for lookups and after a failed unbind.
        /// </summary>
        private static player Player(Guid clientId, string name, Guid? tree = null) =>
            new player { PlayerID = Guid.NewGuid(), ClientID = clientId, Name = name, State = true, HardwareID = "hw-" + name, PointsTreeID = tree };

        [Fact]
        public async Task RegisterPlayers()
        {
            Guid a = Guid.NewGuid(), b = Guid.NewGuid(), c = Guid.NewGuid();
            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                // The returned player's Name is the MAC argument, so "mac-a" is asserted on it
                // after saving.
                var added = await repo.AddPlayerAsync(a, "hw-a", "mac-a", "1.0");
                await repo.AddPlayerAsync(b, "hw-b", "mac-b", "1.1");
                // Player c is added with only an id and name, yet still gets layouts, settings and
                // limits, as the counts below show.
                repo.AddPlayer(new player { PlayerID = c, Name = "c" });
                // Both licence-adding methods are exercised; b's licence name is read back later.
                repo.PlayerLicenseAdd(new playerlicense { LicenseKey = Guid.NewGuid(), PlayerID = a, LicenseName = "la" });
                repo.AddPlayerLicense(new playerlicense { LicenseKey = Guid.NewGuid(), PlayerID = b, LicenseName = "lb" });
                // c gets an explicit limit of 1; the assertion on limits expects {0, 0, 1}, so a
                // and b receive one default row of 0 each and c's row is not duplicated.
                repo.PlayerLimitsAdd(new playerlimit { PlayerID = c, LimitsEnabled = 1 });
                repo.PlayerDataAdd(new PlayerData { PlayerID = a, StoreNumber = 7 });
                repo.PlayerAddressAdd(new playeraddress { PlayerID = a, Address = "Main St" });
                // All registrations are persisted in one save, so every insert above commits
                // together.
                await uow.SaveChangesAsync();
                Assert.Equal("mac-a", added.Name);
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                var pa = await repo.FindPlayerByIdAsync(a);
                // The tuple checks the hardware id, MAC, API version and active state set by
                // registration in a single assertion.
                Assert.Equal(("hw-a", "mac-a", "1.0", true), (pa.HardwareID, pa.MAC, pa.APIVersion, pa.State.Value));
                Assert.Equal(new Guid("79f40a17-d77e-4859-a8ce-0bfe50d9715f"), pa.CopyrightType);
                // Each player gets four layouts with Z values 0, 1, 100 and 101.
                Assert.Equal(new[] { 0, 1, 100, 101 }, repo.GetPlayerLayouts(new[] { a }).Select(l => l.Z).OrderBy(z => z).ToArray());
                // Three players times four layouts gives 12.
                Assert.Equal(12, repo.GetPlayerLayouts(new[] { a, b, c }).Count());
                // One remote-control settings row per player, three in all.
                Assert.Equal(3, uow.RemoteCtrlSettings.Count(r => r.PlayerId == a || r.PlayerId == b || r.PlayerId == c));
                Assert.Equal(new[] { 0, 0, 1 }, uow.playerlimits.Where(l => l.PlayerID == a || l.PlayerID == b || l.PlayerID == c).Select(l => l.LimitsEnabled).OrderBy(x => x).ToArray());
                Assert.Equal("lb", (await repo.GetPlayerLicenseAsync(b)).LicenseName);
                Assert.Equal(7, (await repo.GetPlayerDataAsync(a)).StoreNumber);
                // An unknown id returns null, but the empty Guid is treated as invalid input and
                // throws.
                Assert.Null(await repo.FindPlayerByIdAsync(Guid.NewGuid()));
                await Assert.ThrowsAsync<ArgumentException>(() => repo.FindPlayerByIdAsync(Guid.Empty));
            }
        }

        [Fact]
        public async Task FindPlayers()
        {
            var client = Guid.NewGuid();
            var p1 = Player(client, "p1");
            var p2 = Player(client, "p2");
            Guid k1 = Guid.NewGuid(), k2 = Guid.NewGuid();
            int pin1 = Rnd.Next(1, int.MaxValue), pin2 = Rnd.Next(1, int.MaxValue);
            using (var uow = Db.NewUnitOfWork())
            {
                // Rows go in directly through the unit of work's sets, bypassing repository
                // registration, so no default layouts or limits are involved.
                uow.players.AddRange(new[] { p1, p2 });
                uow.playerlicenses.Add(new playerlicense { LicenseKey = k1, PlayerID = p1.PlayerID });
                uow.playerlicenses.Add(new playerlicense { LicenseKey = k2, PlayerID = p2.PlayerID });
                uow.license_pin.Add(new license_pin { LicenseKey = k1, Pin = pin1 });
                uow.license_pin.Add(new license_pin { LicenseKey = k2, Pin = pin2 });
                // Only p1 gets a PlayerData row; p2 having none is what makes its remote schedule
                // check false.
                uow.playerdatas.Add(new PlayerData { PlayerID = p1.PlayerID, RemoteScheduleControlAllowed = true });
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                Assert.Equal(p2.PlayerID, (await repo.FindPlayerByLicenseAsync(k2)).PlayerID);
                Assert.Equal(p1.PlayerID, (await repo.FindPlayerByLicensePinAsync(pin1)).PlayerID);
                var info = await repo.GetPlayerInfoByLicenseKeyAsync(k1);
                Assert.Equal((p1.PlayerID, "p1", "hw-p1"), (info.Id, info.Name, info.HardwareId));
                Assert.Equal(p2.PlayerID, await repo.GetPlayerPlayerIdByPinAsync(pin2));
                Assert.Equal(new[] { "p1", "p2" }, repo.GetPlayers(new[] { p1.PlayerID, p2.PlayerID }).Select(p => p.Name).OrderBy(n => n).ToArray());
                // GetPlayerAsync is scoped by the caller: the owning client sees the player,
                // another client gets null, and a SuperUser with no ClientId sees any player.
                Assert.Equal("p1", (await repo.GetPlayerAsync(new TestUser { ClientId = client }, p1.PlayerID)).Name);
                Assert.Null(await repo.GetPlayerAsync(new TestUser { ClientId = Guid.NewGuid() }, p1.PlayerID));
                Assert.Equal("p2", (await repo.GetPlayerAsync(new TestUser { Role = UserRoleConstants.SuperUser }, p2.PlayerID)).Name);
                Assert.True((await repo.GetPlayerDataAsync(p1.PlayerID)).RemoteScheduleControlAllowed);
                Assert.True(repo.GetRemoteSchedhuleAllowedByPlayerId(p1.PlayerID));
                // False for a player with no PlayerData row at all.
                Assert.False(repo.GetRemoteSchedhuleAllowedByPlayerId(p2.PlayerID));
                // An unknown key yields null, whereas a null key or pin 0 throws
                // ArgumentException.
                Assert.Null(await repo.FindPlayerByLicenseAsync(Guid.NewGuid()));
                await Assert.ThrowsAsync<ArgumentException>(() => repo.FindPlayerByLicenseAsync(null));
                await Assert.ThrowsAsync<ArgumentException>(() => repo.FindPlayerByLicensePinAsync(0));
            }
        }

        [Fact]
        public async Task AccessCountsAndTreePlace()
        {
            var client = Guid.NewGuid();
            Guid node = Guid.NewGuid(), node2 = Guid.NewGuid();
            var p1 = Player(client, "p1", node);
            var p2 = Player(client, "p2");
            var p3 = Player(client, "p3");
            // p3 is inactive so the active and inactive counts differ.
            p3.State = false;
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(new[] { p1, p2, p3 });
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                Assert.True(await repo.CanAccessAsync(new TestUser { ClientId = client }, p1.PlayerID));
                Assert.True(await repo.CanAccessAsync(new TestUser { Role = UserRoleConstants.SuperUser }, p1.PlayerID));
                Assert.False(await repo.CanAccessAsync(new TestUser { ClientId = Guid.NewGuid() }, p1.PlayerID));
                Assert.False(await repo.CanAccessAsync(new TestUser { ClientId = client }, Guid.NewGuid()));
                // Passing true counts the active players p1 and p2 (2); false counts only the
                // inactive p3 (1).
                Assert.Equal(2, await repo.GetClientPlayersCountAsync(client, true));
                Assert.Equal(1, await repo.GetClientPlayersCountAsync(client, false));
                // p1 is the only player with a PointsTreeID, so it is the one found.
                Assert.Equal(p1.PlayerID, repo.GetFirstPlayerWithPointsTree(client).PlayerID);
                // No save follows, yet the next unit of work sees node2, so this method persists
                // its own change; an unknown player id does not throw.
                await repo.ChangePlayerRootAsync(p2.PlayerID, node2);
                await repo.ChangePlayerRootAsync(Guid.NewGuid(), node2);
            }

            using (var uow = Db.NewUnitOfWork())
            {
                Assert.Equal(node2, (await TestUser.Repo(uow).FindPlayerByIdAsync(p2.PlayerID)).PointsTreeID);
            }
        }

        [Fact]
        public async Task Licences()
        {
            var client = Guid.NewGuid();
            var p1 = Player(client, "p1");
            var p2 = Player(client, "p2");
            // p3 belongs to another client, which separates client-scoped licence queries from
            // id-based ones.
            var p3 = Player(Guid.NewGuid(), "p3");
            Guid k1 = Guid.NewGuid(), k2 = Guid.NewGuid(), k3 = Guid.NewGuid(), root = Guid.NewGuid(), customer = Guid.NewGuid(), customerType = Guid.NewGuid();
            var created = new DateTime(2020, 1, 2);
            int pin = Rnd.Next(1, int.MaxValue), pin2 = Rnd.Next(1, int.MaxValue);
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(new[] { p1, p2, p3 });
                // The creation date is stored as a time_t value and must read back as the same
                // DateTime in GetPlayerLicenseByIdAsync.
                uow.playerlicenses.Add(new playerlicense { LicenseKey = k1, PlayerID = p1.PlayerID, LicenseName = "one", LicenseActive = true, CreateDate = created.ToTimeT() });
                // Only k2 has an owner, the customer point, which decides what
                // GetLicensesViewableForUserAsync returns.
                uow.playerlicenses.Add(new playerlicense { LicenseKey = k2, PlayerID = p2.PlayerID, LicenseName = "two", OwnerClientId = customer });
                uow.playerlicenses.Add(new playerlicense { LicenseKey = k3, PlayerID = p3.PlayerID, LicenseName = "three" });
                uow.licenses.AddRange(new[] { new license { LicenseKey = k1 }, new license { LicenseKey = k2 }, new license { LicenseKey = k3 } });
                uow.pointtypes.Add(new pointtype { Id = customerType, ControlType = "Customer" });
                uow.points.Add(new point { Id = root, Name = "root" });
                // The customer point sits under root and has the "Customer" control type,
                // supplying the name and number reported for k2.
                uow.points.Add(new point { Id = customer, Name = "customer", Number = "42", ParentId = root, PointTypeID = customerType });
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                var user = new TestUser { ClientId = client, PointId = root };
                // Only licences of the user's client come back, k1 and k2 but not p3's k3; both
                // sides are ordered by key because the query's order is not part of the check.
                Assert.Equal(new[] { (k1, p1.PlayerID), (k2, p2.PlayerID) }.OrderBy(x => x.Item1),
                    (await repo.GetLicensesAsync(user)).AsEnumerable().Select(l => (l.LicenseId, l.PlayerId)).OrderBy(x => x.Item1));
                // Lookup by player ids ignores the client, so p1 and p3 give k1 and k3.
                Assert.Equal(new[] { k1, k3 }.OrderBy(x => x), repo.GetLicenses(new[] { p1.PlayerID, p3.PlayerID }).Select(l => l.LicenseId).ToArray().OrderBy(x => x));
                Assert.Equal("two", (await repo.GetPlayerLicenseAsync(p2.PlayerID)).LicenseName);
                var byId = await repo.GetPlayerLicenseByIdAsync(k1);
                Assert.Equal(("one", true, created), (byId.Name, byId.Active, byId.Create.Value));
                Assert.Equal("two", (await repo.LoadLicenseAsync(k2)).Name);
                // LoadLicenseAsync returns null for the empty Guid instead of throwing.
                Assert.Null(await repo.LoadLicenseAsync(Guid.Empty));
                Assert.Null(await repo.GetPlayerLicenseByIdAsync(Guid.NewGuid()));

                // Each pin change is saved before the next, so the second call replaces the first
                // pin rather than adding another.
                repo.SetPlayerPinByLicenseId(k1, pin);
                await uow.SaveChangesAsync();
                repo.SetPlayerPinByLicenseId(k1, pin2);
                await uow.SaveChangesAsync();
                var byPin = repo.GetPlayerLicenseByPin(pin2);
                Assert.Equal((k1, pin2), (byPin.Key, byPin.PinCode));
                // The old pin no longer resolves after being replaced, and a null pin throws.
                Assert.Null(repo.GetPlayerLicenseByPin(pin));
                Assert.Throws<ArgumentException>(() => repo.GetPlayerLicenseByPin(null));

                var viewable = (await repo.GetLicensesViewableForUserAsync(user)).ToArray();
                // Single() asserts that only the owned licence k2 is viewable; k1 has no owner and
                // k3 is another client's.
                Assert.Equal(("two", "customer", "42"), (viewable.Single().LicenseName, viewable[0].CustomerName, viewable[0].CustomerNumber));
            }
        }

        [Fact]
        public async Task Addresses()
        {
            var client = Guid.NewGuid();
            Guid root = Guid.NewGuid(), child = Guid.NewGuid(), userId = Guid.NewGuid(), customer = Guid.NewGuid(), customerType = Guid.NewGuid();
            var p1 = Player(client, "p1", child);
            var p2 = Player(client, "p2", root);
            var p3 = Player(client, "p3", child);
            // p1 and p2 share group G1 while p3 is alone in G2, which drives the group-scoped
            // address queries.
            p1.Group = p2.Group = "G1";
            p3.Group = "G2";
            // Only p1 has an address on the player row itself; the separate playeraddress row
            // below holds "old" and the contact details.
            p1.Address = "addr1";
            int property = Rnd.Next(1, int.MaxValue), license = Rnd.Next(1, int.MaxValue);
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(new[] { p1, p2, p3 });
                uow.lookup_properties.Add(new lookup_properties { PropertyID = property, PropertyTitle = "Group" });
                uow.playerproperties.Add(new playerproperty { PLAYER_ID = p1.PlayerID, PROPERTY_ID = property, PropertyValue = "G1" });
                uow.playeraddresses.Add(new playeraddress { PlayerID = p1.PlayerID, Address = "old", ContactName = "Ann", Latitude = 1.5 });
                uow.pointstrees.Add(new pointstree { PointsTreeID = root, ParentID = Guid.Empty, Name = "root" });
                uow.pointstrees.Add(new pointstree { PointsTreeID = child, ParentID = root, Name = "child" });
                // The user's home group is the tree root, so tree-based address queries reach
                // players under both root and child.
                uow.UserAccounts.Add(new UserAccount { Id = userId, ClientId = client, HomeGroupId = root });
                uow.pointtypes.Add(new pointtype { Id = customerType, ControlType = "Customer" });
                uow.points.Add(new point { Id = customer, Name = "customer", Number = "7", PointTypeID = customerType, ParentId = root });
                uow.playerlicenses.Add(new playerlicense { LicenseKey = Guid.NewGuid(), PlayerID = p1.PlayerID, Id = license, LicenseName = "lic", LicenseActive = true, OwnerClientId = customer });
                // The same integer serves as licence, MAC and serial id so that the map row joins
                // the licence to one MAC and one serial.
                uow.playerlicensemaps.Add(new playerlicensemap { LicenseID = license, MacAddressId = license, SerialId = license });
                uow.playermacaddresses.Add(new playermacaddress { MacAddressId = license, MacAddress = "AA:BB" });
                uow.playerserialnumbers.Add(new playerserialnumber { SerialId = license, SerialNumber = "SN1" });
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                var ids = new[] { p1.PlayerID, p2.PlayerID, p3.PlayerID };
                var all = (await repo.GetPlayersAddressesAsync(new TestUser { IsAdmin = true })).Where(x => ids.Contains(x.PlayerId)).ToArray();
                Assert.Equal(3, all.Length);
                // The admin listing takes the address from the player row ("addr1"), not from the
                // playeraddress row ("old").
                Assert.Equal("addr1", all.Single(x => x.PlayerId == p1.PlayerID).Address);
                // A LocationId holding a player id selects players in that player's group: p1
                // gives p1 and p2, and p3 gives only p3.
                var sameGroup = (await repo.GetPlayersAddressesAsync(new TestUser { LocationId = p1.PlayerID })).Where(x => ids.Contains(x.PlayerId));
                Assert.Equal(new[] { "p1", "p2" }, sameGroup.Select(x => x.Name).OrderBy(n => n).ToArray());
                Assert.Equal(new[] { "p3" }, (await repo.GetPlayersAddressesAsync(new TestUser { LocationId = p3.PlayerID })).Where(x => ids.Contains(x.PlayerId)).Select(x => x.Name));

                await repo.PlayerAddressUpdateAsync(p1.PlayerID, "new");
                // Updating an unknown player completes without throwing.
                await repo.PlayerAddressUpdateAsync(Guid.NewGuid(), "nowhere");
                // All three players are returned because p2 hangs on root and p1 and p3 on child,
                // both inside the user's home group.
                var tree = (await repo.GetPlayerAddressesAsync(new TestUser { UserId = userId, ClientId = client })).ToArray();
                Assert.Equal(3, tree.Length);
                var a1 = tree.Single(x => x.PlayerInformation.PlayerId == p1.PlayerID);
                // Address reflects the update, contact name and latitude come from the
                // playeraddress row, and the parent node is p1's tree node.
                Assert.Equal(("new", "Ann", 1.5, child), (a1.Address, a1.ContactName, a1.Latitude.Value, a1.ParentNodeId));
                // A player with no address row yields an empty string, not null.
                Assert.Equal(string.Empty, tree.Single(x => x.PlayerInformation.PlayerId == p2.PlayerID).Address);

                // The point-scoped query joins licence, MAC, serial and customer point; p1's
                // licence is the only match.
                var licensed = (await repo.GetLicenseAddressesViewableForUserAsync(new TestUser { PointId = root })).Single();
                Assert.Equal(("lic", "AA:BB", "SN1", "customer"), (licensed.LicenseName, licensed.MacAddress, licensed.SerialAddress, licensed.CustomerName));
            }
        }

        [Fact]
        public async Task ChangeAndRemovePlayers()
        {
            var client = Guid.NewGuid();
            var node = Guid.NewGuid();
            // Six players; only p4 and p5 sit under node, so removing by node later deletes just
            // those two.
            var players = Enumerable.Range(0, 6).Select(i => Player(client, "p" + i, i >= 4 ? node : (Guid?)null)).ToArray();
            var ids = players.Select(p => p.PlayerID).ToArray();
            using (var uow = Db.NewUnitOfWork())
            {
                uow.players.AddRange(players);
                uow.playerdatas.Add(new PlayerData { PlayerID = ids[0], StoreNumber = 3, SubdivisionCode = "old" });
                await uow.SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                // Name becomes "renamed", store 12 is kept, and " SUB " is trimmed to "SUB".
                await repo.UpdatePlayerDataAsync(ids[0], "renamed", 12, " SUB ");
                // ids[1] has no PlayerData row; afterwards one exists with StoreNumber null, so a
                // store of 0 is stored as null.
                await repo.UpdatePlayerDataAsync(ids[1], "second", 0, "");
                var p2 = await repo.FindPlayerByIdAsync(ids[2]);
                p2.Description = "changed";
                await repo.UpdatePlayerAsync(p2);
                // No save follows in this block, yet the next unit of work sees these updates, so
                // the methods persist their own changes. Unbinding clears p0's HardwareID to "".
                await repo.UnbindHardwareIdAsync(new TestUser { ClientId = client }, ids[0]);
                // A caller from another client gets KeyNotFoundException, and p1 keeps "hw-p1".
                await Assert.ThrowsAsync<KeyNotFoundException>(() => repo.UnbindHardwareIdAsync(new TestUser { ClientId = Guid.NewGuid() }, ids[1]));
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var repo = TestUser.Repo(uow);
                var p0 = await repo.FindPlayerByIdAsync(ids[0]);
                var d0 = await repo.GetPlayerDataAsync(ids[0]);
                Assert.Equal(("renamed", "", 12, "SUB"), (p0.Name, p0.HardwareID, d0.StoreNumber.Value, d0.SubdivisionCode));
                Assert.Equal("hw-p1", (await repo.FindPlayerByIdAsync(ids[1])).HardwareID);
                Assert.Null((await repo.GetPlayerDataAsync(ids[1])).StoreNumber);
                Assert.Equal("changed", (await repo.FindPlayerByIdAsync(ids[2])).Description);

                // RemovePlayer and RemovePlayerList only take effect with the explicit save that
                // follows.
                repo.RemovePlayer(p0);
                repo.RemovePlayerList(repo.GetPlayers(new[] { ids[2] }).ToList());
                await uow.SaveChangesAsync();
                // The id-based and node-based removals apply without a save, leaving only p3 of
                // the six.
                await repo.RemovePlayerAsync(ids[1]);
                await repo.RemovePlayerListByPointTreeIdAsync(node);
                Assert.Equal(new[] { "p3" }, repo.GetPlayers(ids).Select(p => p.Name).ToArray());
            }
        }
    }
}
