/*
 * Settings row with a store-generated long key, a required client ID, an optional player ID and
 * zone code, and a text payload in data.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class fm_screen_settings
    {
        [Key]
        public long id { get; set; }

        public Guid client_id { get; set; }

        public Guid? player_id { get; set; }

        public int? zone_code { get; set; }

        public string data { get; set; }
    }
}
