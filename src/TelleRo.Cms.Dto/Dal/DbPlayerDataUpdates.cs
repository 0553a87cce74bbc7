using System;

namespace TelleRo.Cms.Dto.Dal
{
    /// <summary>
    /// When each data area of a player last changed (UTC); null if it never did.
    /// </summary>
    public class DbPlayerDataUpdates
    {
        public DateTime? PcSettingsUpdatedUtc { get; set; }

        public DateTime? PcUiTemplateUpdatedUtc { get; set; }

        public DateTime? PlayerSettingsUpdatedUtc { get; set; }

        public DateTime? PlaylistsUpdatedUtc { get; set; }

        public DateTime? ReelPlaylistsUpdatedUtc { get; set; }

        public DateTime? SpecialPlaylistsUpdatedUtc { get; set; }

        public DateTime? SurveyUpdatedUtc { get; set; }
    }
}
