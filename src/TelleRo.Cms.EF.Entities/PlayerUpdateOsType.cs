/*
 * Lookup row keyed by the OS type name itself.
 */
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class PlayerUpdateOsType
    {
        [Key]
        public string Name { get; set; }
    }
}
