/*
 * Represents a distributive platform as a long id and a name.
 */
namespace TelleRo.Dto.Dal.PlayerDistributives
{
    public class DbPlayerDistributivePlatform
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }
}
