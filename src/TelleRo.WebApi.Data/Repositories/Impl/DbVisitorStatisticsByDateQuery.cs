/*
 * Holds one row of visitor counts grouped by gender and time.
 */
namespace TelleRo.WebApi.Data.Repositories.Impl
{
    internal class DbVisitorStatisticsByDateQuery
    {
        public int Count { get; set; }
        public int Gender { get; set; }
        public long Time { get; set; }
    }
}
