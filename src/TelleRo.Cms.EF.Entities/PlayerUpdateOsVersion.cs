/*
 * Lookup row keyed by the OS version name itself.
 */
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class PlayerUpdateOsVersion
    {
        [Key]
        public string Name { get; set; }
    }
}
