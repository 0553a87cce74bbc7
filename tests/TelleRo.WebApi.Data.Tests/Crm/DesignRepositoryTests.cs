/*
 * Runs the design repository against a live database in three units of work. The first seeds
 * bundles, players, their playlist links, one ban and a design of an unrelated client, then adds
 * three designs. No SaveChangesAsync runs before AddRangeAsync, so the seeded rows reach the
 * database only through the save that AddRangeAsync makes. The second block reads the designs
 * through lookups, counts and projections, then changes limitations and URLs. The third block
 * checks what those changes left in the tables.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Crm
{
    public class DesignRepositoryTests
    {
        [Fact]
        public async Task TracksAreFoundListedCountedAndChanged()
        {
            var user = new TestUser { ClientId = Guid.NewGuid() };
            var b = new[] { Guid.NewGuid(), Guid.NewGuid() };
            var u = new[] { Guid.NewGuid(), Guid.NewGuid() };
            // Builds three designs. d[0] is (b[0], u[0]) with order 0, 0 ms and "c0". d[1] is
            // (b[0], u[1]) with order 1, 1000 ms and "c1". d[2] is (b[1], u[0]) with order 2, 2000
            // ms and "c2". So u[0] appears in both bundles.
            var d = new[] { (b[0], u[0]), (b[0], u[1]), (b[1], u[0]) }.Select((x, i) => new CoreDesign
            {
                DesignID = Guid.NewGuid(), BundleID = x.Item1, URN = x.Item2.ToString(), BundleOrder = i, DurationMs = 1000 * i, Checksum = "c" + i, Added = DateTime.Now
            }).ToArray();
            var p = new[] { Guid.NewGuid(), Guid.NewGuid() };
            using (var uow = Db.NewUnitOfWork())
            {
                uow.bundles.AddRange(b.Select(x => new Bundle { BundleID = x, ClientId = user.ClientId, Added = DateTime.Now, Updated = DateTime.Now }));
                uow.players.AddRange(p.Select(x => new player { PlayerID = x, ClientID = user.ClientId }));
                // Player p[i] plays bundle b[i], so p[0] reaches two designs and p[1] reaches one;
                // that is the (2, 1) expected from CountTracksByPlayerIdAsync.
                uow.playlistexts.AddRange(p.Select((x, i) => new playlistext { PlaylistID = Guid.NewGuid(), PlayerID = x, BundleID = b[i] }));
                // Banning u[0] for p[0] flags both designs with that URN, d[0] and d[2], as
                // IsOwnBanned.
                uow.designsbanneds.Add(new designsbanned { PlayerID = p[0], URN = d[0].URN });
                var foreign = new Bundle { BundleID = Guid.NewGuid(), ClientId = Guid.NewGuid(), Added = DateTime.Now, Updated = DateTime.Now };
                uow.bundles.Add(foreign);
                // A design of another client, with a URN that is not a Guid; the URN and bundle
                // queries below must leave it out of their counts.
                uow.coredesigns.Add(new CoreDesign { DesignID = Guid.NewGuid(), BundleID = foreign.BundleID, URN = "urn:not-a-guid", Added = DateTime.Now });
                await new DesignRepository(uow, NullLogger<DesignRepository>.Instance).AddRangeAsync(d);
            }

            var ids = d.Select(x => x.DesignID).ToArray();
            using (var uow = Db.NewUnitOfWork())
            {
                IDesignRepository designs = new DesignRepository(uow, NullLogger<DesignRepository>.Instance);
                // FindAsync returns the stored row for a known id and null for an unknown one.
                Assert.Equal("c1", (await designs.FindAsync(d[1].DesignID)).Checksum);
                Assert.Null(await designs.FindAsync(Guid.NewGuid()));
                // Passing the bundle narrows u[0], which sits in both bundles, to the design in
                // b[1].
                Assert.Equal(d[2].DesignID, (await designs.FindByUrnAsync(u[0], b[1])).DesignID);
                Assert.Equal(d[1].DesignID, (await designs.FindByUrnAsync(u[1])).DesignID);
                Assert.Equal(2, (await designs.GetByUrnAsync(u[0])).Length);
                // The string overload over both URNs returns exactly the three seeded designs.
                Assert.Equal(3, (await designs.GetByUrnAsync(u.Select(x => x.ToString()).ToArray())).Length);
                // Filtering by b[0] and the user's client returns d[0] and d[1].
                Assert.Equal(new[] { 0, 1 }, designs.GetCoreDesigns(b[0], user.ClientId).Select(x => x.BundleOrder).OrderBy(x => x));
                // b[1] holds only d[2].
                Assert.Equal(d[2].DesignID, (await designs.GetReelTrackByPlaylistIdAsync(b[1])).DesignID);
                var counts = await designs.CountTracksByPlayerIdAsync(p);
                Assert.Equal((2, 1), (counts[p[0]], counts[p[1]]));

                // All three designs come back for the user even though p[0] plays only b[0]; the
                // player shows up in the ban flags.
                var ofUser = designs.GetDesigns(user, p[0]).OrderBy(x => x.BundleOrder).ToList();
                Assert.Equal(ids, ofUser.Select(x => x.DesignId));
                Assert.Equal(new[] { true, false, true }, ofUser.Select(x => x.IsOwnBanned));
                var ofBundle = designs.GetDesigns(new[] { b[0] }, user.ClientId, Guid.Empty).OrderBy(x => x.BundleOrder).ToList();
                // The (int?)0 cast makes the tuple array's element type match DurationMs, so
                // Assert.Equal compares like with like.
                Assert.Equal(new[] { (u[0], true, "c0", (int?)0), (u[1], false, "c1", 1000) },
                    ofBundle.Select(x => (x.URN, x.IsOwnBanned, x.CheckSum, x.DurationMs)));

                // These rows are saved first, so the later calls must change the existing
                // limitation and URL rows instead of inserting more.
                designs.SetTrackLimitations(d[0].DesignID, new DateTime(2025, 1, 1), new DateTime(2025, 2, 1));
                designs.SetTrackLimitations(d[1].DesignID, new DateTime(2025, 1, 1), new DateTime(2025, 2, 1));
                designs.SetTrackUrl(d[0].DesignID, "http://a");
                await ((IUnitOfWork)uow).SaveChangesAsync();
                designs.SetTrackLimitations(d[0].DesignID, new DateTime(2025, 3, 1), new DateTime(2025, 4, 1));
                designs.SetTrackUrl(d[0].DesignID, "http://b");
                // d[1]'s limitation is removed, and removing one for an unknown id is expected not
                // to throw.
                designs.RemoveTrackLimititaions(d[1].DesignID);
                designs.RemoveTrackLimititaions(Guid.NewGuid());
                // Clearing b[1]'s tracks deletes d[2], which leaves d[0] as the only design with
                // URN u[0].
                designs.CleanPlaylistTracksByPlaylistId(b[1]);
                await ((IUnitOfWork)uow).SaveChangesAsync();
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var limits = uow.PlaylistTrackLimitations.Where(x => ids.Contains(x.TrackId)).ToList();
                // Assert.Single shows that the second SetTrackLimitations on d[0] replaced its
                // window instead of adding a row.
                Assert.Equal((d[0].DesignID, new DateTime(2025, 3, 1), new DateTime(2025, 4, 1)), (Assert.Single(limits).TrackId, limits[0].DateFrom, limits[0].DateTo));
                Assert.Equal("http://b", uow.PlaylistTrackUrlEntities.Single(x => ids.Contains(x.TrackId)).Url);
                Assert.Equal(d[0].DesignID, Assert.Single(await new DesignRepository(uow, NullLogger<DesignRepository>.Instance).GetByUrnAsync(u[0])).DesignID);
            }
        }
    }
}
