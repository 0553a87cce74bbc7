/*
 * Lookup row in PlayerDistributivePlatforms pairing a long id with a name.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities.PlayerDistributives
{
    [Table("PlayerDistributivePlatforms")]
    public class PlayerDistributivePlatform
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }
}
