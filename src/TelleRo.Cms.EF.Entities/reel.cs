using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    [Table("Reels")]
    public class reel
    {
        [Key]
        public Guid ReelRecordID { get; set; }

        public Guid PlayerID { get; set; }

        public Guid BundleID { get; set; }
    }
}
