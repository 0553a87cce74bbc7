/*
 * Multiscreen settings owned by a client: the master player IP as a string, a mode id, and minimum
 * ad sequence durations. It also describes the offline ad sequence media: name, video flag,
 * duration, background color and name span.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities.PlayerMultiscreen
{
    public class PlayerMultiscreenSettingsEntity
    {
        public long Id { get; set; }

        public string MasterPlayerIPAddressStr { get; set; }

        /// <summary>
        /// A string, the same type as the PlayerMultiscreenMode key and the None constant.
        /// </summary>
        public string MultiscreenModeId { get; set; }

        public Guid OwnedByClientId { get; set; }

        /// <summary>
        /// Nullable, while the Orbital minimum below always has a value.
        /// </summary>
        public int? MinimumAdSequenceDurationMinutes { get; set; }

        public int MinimumOrbitalAdSequenceDurationMinutes { get; set; }

        public bool OfflineAdSequenceEnabled { get; set; }

        public string OfflineAdSequenceMediaName { get; set; }

        public bool OfflineAdSequenceMediaVideo { get; set; }

        public int OfflineAdSequenceMediaDurationSec { get; set; }

        public string OfflineAdSequenceMediaBackgroundColor { get; set; }

        public int OfflineAdSequenceMediaNameSpan { get; set; }
    }
}
