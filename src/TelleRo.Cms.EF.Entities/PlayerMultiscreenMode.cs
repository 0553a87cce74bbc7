/*
 * Lookup row whose key is the mode string itself.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class PlayerMultiscreenMode
    {
        [Key]
        public string Id { get; set; }
    }
}
