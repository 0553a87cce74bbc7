/*
 * Creates two traffic counters, changes one by Id, tries an unknown Id and removes the other. A
 * new unit of work then shows that only the changed counter remains.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.EF.Entities.Statistics;
using TelleRo.WebApi.Data.Repositories.Impl.Statistics;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Logs
{
    public class StatisticsRepositoryTests
    {
        [Fact]
        public async Task TrafficCountersCrud()
        {
            var playerId = Guid.NewGuid();
            var a = new PlayerTrafficCounterEntity { PlayerId = playerId, TimeFrom = 0, TimeTo = 60, Count = 5 };
            var b = new PlayerTrafficCounterEntity { PlayerId = playerId, TimeFrom = 60, TimeTo = 120, Count = 7 };
            using (var uow = Db.NewUnitOfWork())
            {
                var counters = new StatisticsRepository(uow);
                // The Ids set on add are what ChangeAsync and FindAsync look up later.
                await counters.AddRangeAsync(new[] { a, b });
                Assert.True(await counters.ChangeAsync(x => x.Count = 9, b.Id));
                // An Id that matches no row makes ChangeAsync return false instead of throwing.
                Assert.False(await counters.ChangeAsync(x => x.Count = 1, -1L));
                await counters.RemoveAsync(a);
            }

            using (var uow = Db.NewUnitOfWork())
            {
                var counters = new StatisticsRepository(uow);
                // The anonymous projection runs in the query, and the tuples are built only after
                // AsEnumerable, because LINQ to Entities cannot build value tuples.
                Assert.Equal(new[] { (b.Id, 60L, 120L, 9) }, counters.Where(x => x.PlayerId == playerId).Select(x => new { x.Id, x.TimeFrom, x.TimeTo, x.Count }).AsEnumerable().Select(x => (x.Id, x.TimeFrom, x.TimeTo, x.Count)));
                Assert.Null(await counters.FindAsync(a.Id));
            }
        }
    }
}
