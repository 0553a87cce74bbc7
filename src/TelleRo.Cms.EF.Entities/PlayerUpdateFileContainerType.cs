/*
 * Lookup row keyed by the container type name itself.
 */
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class PlayerUpdateFileContainerType
    {
        [Key]
        public string Name { get; set; }
    }
}
