/*
 * Stores one Settings string per player, keyed by the lower-case playerid property.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playersetting
    {
        [Key]
        public Guid playerid { get; set; }

        public string Settings { get; set; }
    }
}
