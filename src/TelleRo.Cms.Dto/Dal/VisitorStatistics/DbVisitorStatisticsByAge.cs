/*
 * Per-age visitor counts in four age bands, Children, Teens, MiddleAge and Elders, each a
 * read-only collection of DbCountWithAge.
 */
using System.Collections.Generic;

namespace TelleRo.Cms.Dto.Dal.VisitorStatistics
{
    public class DbVisitorStatisticsByAge
    {
        public IReadOnlyCollection<DbCountWithAge> Children { get; set; }

        public IReadOnlyCollection<DbCountWithAge> Teens { get; set; }

        public IReadOnlyCollection<DbCountWithAge> MiddleAge { get; set; }

        public IReadOnlyCollection<DbCountWithAge> Elders { get; set; }
    }
}
