using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    [Table("CoreDesigns")]
    public class CoreDesign
    {
        [Key]
        public Guid DesignID { get; set; }

        public Guid BundleID { get; set; }

        public string URN { get; set; }
    }
}
