/*
 * Exclusion with a long id and the long ids of tags.
 */
namespace TelleRo.Cms.Dto.Dal.Players
{
    public class DbPlayerExclusion
    {
        public long Id { get; set; }

        public long[] TagIds { get; set; }
    }
}
