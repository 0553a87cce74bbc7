/*
 * Read model keyed by PlayerID alone, so EF tracks at most one client ID and name per player.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class currentclientsforplayer
    {
        [Key]
        public Guid PlayerID { get; set; }

        public Guid ClientID { get; set; }

        public string Name { get; set; }
    }
}
