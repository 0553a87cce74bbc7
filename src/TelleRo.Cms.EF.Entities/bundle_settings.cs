using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class bundle_settings
    {
        [Key]
        public Guid SettingsID { get; set; }

        public Guid BundleID { get; set; }

        public Guid? CopyrightType { get; set; }

        public string Tags { get; set; }

        /// <summary>
        /// The cover is stored as raw bytes in the row itself.
        /// </summary>
        public byte[] Cover { get; set; }

        public string Notes { get; set; }

        public int SimilarArtistTracksStep { get; set; }

        public int UpdatePeriod { get; set; }

        public int UpdatesVolume { get; set; }
    }
}
