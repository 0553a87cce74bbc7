/*
 * Maps a player to one multiscreen settings row; making PlayerId the key allows one mapping per
 * player.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities.PlayerMultiscreen
{
    public class PlayerMultiscreenSettingsEntityPlayerEntityMap
    {
        [Key]
        public Guid PlayerId { get; set; }

        public long SettingsId { get; set; }
    }
}
