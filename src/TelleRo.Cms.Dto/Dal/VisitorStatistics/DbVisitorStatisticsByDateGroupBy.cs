/*
 * Time unit for grouping visitor statistics, from Minutes to Years.
 */
namespace TelleRo.Cms.Dto.Dal.VisitorStatistics
{
    public enum DbVisitorStatisticsByDateGroupBy
    {
        Minutes,
        Hours,
        Days,
        Weekday,
        Months,
        Years
    }
}
