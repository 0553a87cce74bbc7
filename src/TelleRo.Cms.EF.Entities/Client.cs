/*
 * Client row keyed by ClientId, with a name and a disabled flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class Client
    {
        [Key]
        public Guid ClientId { get; set; }

        public string Name { get; set; }

        public bool Disabled { get; set; }
    }
}
