/*
 * Female and Male counts keyed by a long date value, plus Boundaries with minimum and maximum
 * counts and dates.
 */
using System.Collections.Generic;

namespace TelleRo.Cms.Dto.Dal.VisitorStatistics
{
    public class DbVisitorStatisticsByGendersAndDate
    {
        public Dictionary<long, DbCountWithGender> Female { get; set; }

        public Dictionary<long, DbCountWithGender> Male { get; set; }

        public DbVisitorStatisticsByGendersAndDateBoundaries Boundaries { get; set; }
    }
}
