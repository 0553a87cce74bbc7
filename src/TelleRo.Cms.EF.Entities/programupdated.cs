/*
 * Keeps one Time value per player, as PlayerID is the key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class programupdated
    {
        [Key]
        public Guid PlayerID { get; set; }

        public DateTime Time { get; set; }
    }
}
