/*
 * Maps a player to one settings row; making PlayerId the key allows one mapping per player.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class PcBackofficeSettingsPlayersMap
    {
        [Key]
        public Guid PlayerId { get; set; }

        public long PcSettingsId { get; set; }
    }
}
