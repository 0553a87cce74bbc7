/*
 * Maps to CoreDesigns and stores one item of a bundle: its URN, checksum, track name and added
 * time, positioned by BundleOrder.
 */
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

        public int BundleOrder { get; set; }

        /// <summary>
        /// Nullable, so an item may have no recorded duration.
        /// </summary>
        public int? DurationMs { get; set; }

        public string Checksum { get; set; }

        public DateTime Added { get; set; }

        public string TrackName { get; set; }
    }
}
