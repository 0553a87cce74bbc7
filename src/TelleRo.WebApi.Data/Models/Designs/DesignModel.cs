/*
 * Design data model with a Guid URN, an optional DurationMs, a checksum, an added time and an
 * own-banned flag.
 */
using System;

namespace TelleRo.WebApi.Data.Models.Designs
{
    public class DesignModel
    {
        public Guid DesignId { get; set; }

        public int BundleOrder { get; set; }

        public Guid URN { get; set; }

        public int? DurationMs { get; set; }

        public string CheckSum { get; set; }

        public DateTime Added { get; set; }

        public bool IsOwnBanned { get; set; }
    }
}
