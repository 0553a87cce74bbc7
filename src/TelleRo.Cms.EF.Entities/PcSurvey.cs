/*
 * Survey owned by a client, with a name, text and a UTC update time.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class PcSurvey
    {
        [Key]
        public int Id { get; set; }

        public Guid ClientId { get; set; }

        public string Name { get; set; }

        public string Text { get; set; }

        public DateTime UpdatedUtc { get; set; }
    }
}
