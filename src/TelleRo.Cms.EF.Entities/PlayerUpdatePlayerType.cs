/*
 * Lookup row keyed by the player type name itself.
 */
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class PlayerUpdatePlayerType
    {
        [Key]
        public string Name { get; set; }
    }
}
