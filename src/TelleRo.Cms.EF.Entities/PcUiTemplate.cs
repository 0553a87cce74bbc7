/*
 * UI template row tied to a client by ClientId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class PcUiTemplate
    {
        [Key]
        public int Id { get; set; }

        public Guid ClientId { get; set; }
    }
}
