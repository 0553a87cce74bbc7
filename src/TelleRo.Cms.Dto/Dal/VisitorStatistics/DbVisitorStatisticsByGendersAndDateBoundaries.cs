/*
 * Minimum and maximum count and date; dates are longs, like the dictionary keys.
 */
namespace TelleRo.Cms.Dto.Dal.VisitorStatistics
{
    public class DbVisitorStatisticsByGendersAndDateBoundaries
    {
        public int MaxCount { get; set; }

        public int MinCount { get; set; }

        public long MaxDate { get; set; }

        public long MinDate { get; set; }
    }
}
