/*
 * Visitor count paired with a gender stored as a bool.
 */
namespace TelleRo.Cms.Dto.Dal.VisitorStatistics
{
    public class DbCountWithGender
    {
        public int Count { get; set; }

        public bool Gender { get; set; }
    }
}
