/*
 * Holds one InforBarCss string per player, keyed by PlayerID, so a player has at most one row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playerconfiguration
    {
        [Key]
        public Guid PlayerID { get; set; }

        public string InforBarCss { get; set; }
    }
}
