/*
 * Layout settings for a client and a map. It holds a serialized Data string, a status code, who
 * created and updated the row and when, and an XIP string.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities.PlayerMultiscreen
{
    public class PlayerMultiscreenLayoutSettingsEntity
    {
        [Key]
        public Guid Uid { get; set; }

        public Guid SettingsUid { get; set; }

        public Guid ClientUid { get; set; }

        public Guid MapUid { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreatedTime { get; set; }

        public string Data { get; set; }

        public int Status { get; set; }

        public string UpdatedBy { get; set; }

        /// <summary>
        /// Nullable, unlike CreatedTime, so a row may have no update time.
        /// </summary>
        public DateTime? UpdatedTime { get; set; }

        public string XIP { get; set; }
    }
}
