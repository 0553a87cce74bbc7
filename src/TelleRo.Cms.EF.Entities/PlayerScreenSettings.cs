/*
 * Per-player screen settings: whether to disable the screen on an empty playlist, and an
 * orientation id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class PlayerScreenSettings
    {
        [Key]
        public Guid PlayerId { get; set; }

        public bool DisableScreenOnEmptyPlaylist { get; set; }

        public long ScreenOrientationId { get; set; }
    }
}
