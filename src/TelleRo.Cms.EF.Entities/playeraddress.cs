/*
 * One address and contact record per player, since PlayerID is the key; Latitude and Longitude are
 * separate nullable doubles, so either may be missing.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playeraddress
    {
        [Key]
        public Guid PlayerID { get; set; }

        public string Address { get; set; }

        public string ContactEmail { get; set; }

        public string ContactName { get; set; }

        public string ContactPhone { get; set; }

        public string PlaceName { get; set; }

        public string Room { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }
    }
}
