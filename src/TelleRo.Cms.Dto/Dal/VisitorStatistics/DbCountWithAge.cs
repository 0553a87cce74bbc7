/*
 * Visitor count for one age, with CountPercent as a double.
 */
namespace TelleRo.Cms.Dto.Dal.VisitorStatistics
{
    public class DbCountWithAge
    {
        public int Age { get; set; }

        public int Count { get; set; }

        public double CountPercent { get; set; }
    }
}
