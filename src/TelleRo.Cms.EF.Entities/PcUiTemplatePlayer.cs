/*
 * Join row assigning players to templates; the template id and player id together form the key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class PcUiTemplatePlayer
    {
        [Key, Column(Order = 0)]
        public int TemplateId { get; set; }

        [Key, Column(Order = 1)]
        public Guid PlayerId { get; set; }
    }
}
