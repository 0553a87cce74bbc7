/*
 * Holds one UpdatedUTC time per player, keyed by PlayerId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities.DataUpdates
{
    public class UpdatesReelPlaylists
    {
        [Key]
        public Guid PlayerId { get; set; }

        public DateTime UpdatedUTC { get; set; }
    }
}
