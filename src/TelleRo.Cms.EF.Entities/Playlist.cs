/*
 * Minimal playlist row linking a playlist ID to a player ID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class Playlist
    {
        public Guid ID { get; set; }

        public Guid PlayerID { get; set; }
    }
}
