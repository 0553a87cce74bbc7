/*
 * Seeds visitor records for two players of one client and one player of another client. It also
 * adds a player of a further client whose two visits are months apart. It then checks the first
 * client's counts by gender over time, by age group, and by age group and gender. Bucket keys and
 * date boundaries are seconds since 1970. Percentages are shares of the client's five visits in
 * the range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using TelleRo.Cms.Dto.Dal.VisitorStatistics;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Repositories;
using TelleRo.WebApi.Data.Repositories.Impl;
using Xunit;

namespace TelleRo.WebApi.Data.Tests.Logs
{
    public class VisitorStatisticsRepositoryTests
    {
        private static readonly DateTime Day = new DateTime(2024, 3, 5);

        /// <summary>
        /// Seconds from 1970 to the given hour and minute of Day; T(10, 0) is the start of the ten
        /// o'clock hour.
        /// </summary>
        private static long T(int hour, int minute) => (long)(Day.AddHours(hour).AddMinutes(minute) - new DateTime(1970, 1, 1)).TotalSeconds;

        /// <summary>
        /// Orders age rows by age and flattens them to (age, count, percent) for tuple comparison.
        /// </summary>
        private static IEnumerable<(int, int, double)> Ages(IEnumerable<DbCountWithAge> counts) => counts.OrderBy(x => x.Age).Select(x => (x.Age, x.Count, x.CountPercent));

        /// <summary>
        /// Pairs each bucket key with its count, ordered by key.
        /// </summary>
        private static IEnumerable<(long, int)> Buckets(Dictionary<long, DbCountWithGender> counts) => counts.OrderBy(x => x.Key).Select(x => (x.Key, x.Value.Count));

        [Fact]
        public async Task ClientVisitorStatistics()
        {
            var (clientId, p1, p2, foreign) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            // Each visit spans 30 seconds ending at the given time and carries an age and a
            // gender, true for male.
            DbVisitorStatistics Visit(Guid player, int hour, int minute, int age, bool male) => new DbVisitorStatistics
            {
                PlayerId = player, TimeFrom = T(hour, minute) - 30, TimeTo = T(hour, minute), Age = age, Gender = male
            };

            using var uow = Db.NewUnitOfWork();
            var other = new player { PlayerID = Guid.NewGuid(), ClientID = Guid.NewGuid() };
            uow.players.AddRange(new[] { new player { PlayerID = p1, ClientID = clientId }, new player { PlayerID = p2, ClientID = clientId }, new player { PlayerID = foreign, ClientID = Guid.NewGuid() }, other });
            // Two visits of the further client, months and hours apart; every grouping must keep
            // them in separate buckets.
            uow.VisitorStatistics.AddRange(new[] { new DateTime(2025, 1, 1, 12, 10, 0), new DateTime(2025, 10, 11, 2, 10, 0) }
                .Select(d => new DbVisitorStatistics { PlayerId = other.PlayerID, TimeTo = (long)(d - new DateTime(1970, 1, 1)).TotalSeconds, Gender = true }));
            uow.VisitorStatistics.AddRange(new[]
            {
                Visit(p1, 10, 5, 10, true), Visit(p1, 10, 20, 30, true), Visit(p1, 11, 30, 30, false),
                Visit(p2, 10, 50, 15, true), Visit(p2, 11, 40, 60, false), Visit(foreign, 10, 0, 30, true)
            });
            await uow.SaveChangesAsync();
            IVisitorStatisticsRepository stats = new VisitorStatisticsRepository(uow, NullLogger<VisitorStatisticsRepository>.Instance);

            // Male visits at 10:05, 10:20 and 10:50 and female visits at 11:30 and 11:40 are
            // expected under the same keys for all four groupings. The other client's visit at
            // 10:00 is left out.
            foreach (var groupBy in new[] { DbVisitorStatisticsByDateGroupBy.Hours, DbVisitorStatisticsByDateGroupBy.Days, DbVisitorStatisticsByDateGroupBy.Months, DbVisitorStatisticsByDateGroupBy.Years })
            {
                var byDate = await stats.GetClientGenreVisitorStatisticsByDateRangeAsync(clientId, Day, Day.AddDays(1), null, groupBy);
                Assert.Equal(new[] { (T(10, 0), 3) }, Buckets(byDate.Male));
                Assert.Equal(new[] { (T(11, 0), 2) }, Buckets(byDate.Female));
                // Boundaries hold the largest and smallest bucket counts, 3 and 2, and the first
                // and last keys.
                Assert.Equal((3, 2, T(10, 0), T(11, 0)), (byDate.Boundaries.MaxCount, byDate.Boundaries.MinCount, byDate.Boundaries.MinDate, byDate.Boundaries.MaxDate));
            }

            foreach (var groupBy in new[] { DbVisitorStatisticsByDateGroupBy.Hours, DbVisitorStatisticsByDateGroupBy.Minutes })
            {
                var byDate = await stats.GetClientGenreVisitorStatisticsByDateRangeAsync(other.ClientID.Value, new DateTime(2025, 1, 1), new DateTime(2025, 12, 31), null, groupBy);
                Assert.Equal(new[] { 1, 1 }, byDate.Male.Values.Select(x => x.Count));
            }

            // With p1 alone and per-minute buckets, the two male visits get the keys 10:05 and
            // 10:20.
            var byMinute = await stats.GetClientGenreVisitorStatisticsByDateRangeAsync(clientId, Day, Day.AddDays(1), p1, DbVisitorStatisticsByDateGroupBy.Minutes);
            Assert.Equal(new[] { (T(10, 5), 1), (T(10, 20), 1) }, Buckets(byMinute.Male));
            Assert.Equal(new[] { (T(11, 30), 1) }, Buckets(byMinute.Female));
            Assert.True(byMinute.Male.Values.All(x => x.Gender) && !byMinute.Female.Values.Any(x => x.Gender));
            // Leaving out the grouping argument is expected to throw NotSupportedException.
            await Assert.ThrowsAsync<NotSupportedException>(() => stats.GetClientGenreVisitorStatisticsByDateRangeAsync(clientId, Day, Day.AddDays(1), null));
            // An unknown client yields empty maps and a zero count instead of null.
            var none = await stats.GetClientGenreVisitorStatisticsByDateRangeAsync(Guid.NewGuid(), Day, Day.AddDays(1), null, DbVisitorStatisticsByDateGroupBy.Hours);
            Assert.Equal((0, 0, 0), (none.Male.Count, none.Female.Count, none.Boundaries.MaxCount));

            // The five visits have ages 10, 15, 30, 30 and 60. Each single visit is 1 of 5, or
            // 20.0 percent, and age 30 is 2 of 5, or 40.0.
            var byAge = await stats.GetClientVisitorStatisticsByAgeAsync(clientId, Day, Day.AddDays(1), null);
            Assert.Equal(new[] { (10, 1, 20.0) }, Ages(byAge.Children));
            Assert.Equal(new[] { (15, 1, 20.0) }, Ages(byAge.Teens));
            Assert.Equal(new[] { (30, 2, 40.0) }, Ages(byAge.MiddleAge));
            Assert.Equal(new[] { (60, 1, 20.0) }, Ages(byAge.Elders));
            // A range ending at Day is expected to give the same middle-age result, so visits
            // later on Day still count.
            Assert.Equal(Ages(byAge.MiddleAge), Ages((await stats.GetClientVisitorStatisticsByAgeAsync(clientId, Day.AddDays(-1), Day, null)).MiddleAge));
            var p2ByAge = await stats.GetClientVisitorStatisticsByAgeAsync(clientId, Day, Day.AddDays(1), p2);
            // For p2 alone the total is 2, so each of its two visits is 50.0 percent.
            Assert.Equal(new[] { (15, 1, 50.0), (60, 1, 50.0) }, Ages(p2ByAge.Teens.Concat(p2ByAge.Elders)));
            // Naming the other client's player returns nothing for this client.
            Assert.Empty((await stats.GetClientVisitorStatisticsByAgeAsync(clientId, Day, Day.AddDays(1), foreign)).MiddleAge);

            // Split by gender, each visit is still 1 of the five, or 20.0 percent; the two age-30
            // visits fall into the male and female groups.
            var byGender = await stats.GetClientVisitorStatisticsByAgeAndGenderAsync(clientId, Day, Day.AddDays(1), null);
            Assert.Equal(new[] { (10, 1, 20.0) }, Ages(byGender.MaleChildren));
            Assert.Equal(new[] { (15, 1, 20.0) }, Ages(byGender.MaleTeens));
            Assert.Equal(new[] { (30, 1, 20.0) }, Ages(byGender.MaleMiddleAge));
            Assert.Equal(new[] { (30, 1, 20.0) }, Ages(byGender.FemaleMiddleAge));
            Assert.Equal(new[] { (60, 1, 20.0) }, Ages(byGender.FemaleElders));
            Assert.Empty(byGender.MaleElders.Concat(byGender.FemaleChildren).Concat(byGender.FemaleTeens));
        }
    }
}
