/*
 * Media entry for a multiscreen settings id, with an enabled flag and a duration in seconds,
 * optionally pointing at a Bundle.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities.PlayerMultiscreen
{
    public class PlayerMultiscreenMediaExtEntity
    {
        public long Id { get; set; }

        public Guid PlayerMultiscreenSettingsID { get; set; }

        public bool Enabled { get; set; }

        public int DurationSec { get; set; }

        public Guid? MediaId { get; set; }

        /// <summary>
        /// MediaId is nullable, so this Bundle link is optional.
        /// </summary>
        [ForeignKey(nameof(MediaId))]
        public virtual Bundle Media { get; set; }
    }
}
