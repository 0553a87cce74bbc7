/*
 * Keyed by PlayerID, so each player points to at most one playlist ID here.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playercurrentplaylist
    {
        [Key]
        public Guid PlayerID { get; set; }

        public Guid PlaylistId { get; set; }
    }
}
