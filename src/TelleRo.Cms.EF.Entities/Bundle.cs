using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    [Table("Bundles")]
    public class Bundle
    {
        [Key]
        public Guid BundleID { get; set; }

        public string Name { get; set; }

        public Guid ClientId { get; set; }

        public bool IsReel { get; set; }
    }
}
