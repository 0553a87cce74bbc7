/*
 * Lookup row keyed by the OS architecture name itself.
 */
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class PlayerUpdateOsArch
    {
        [Key]
        public string Name { get; set; }
    }
}
