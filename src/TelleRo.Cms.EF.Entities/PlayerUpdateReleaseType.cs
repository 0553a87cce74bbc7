/*
 * Lookup row keyed by the release type name itself.
 */
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class PlayerUpdateReleaseType
    {
        [Key]
        public string Name { get; set; }
    }
}
