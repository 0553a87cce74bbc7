/*
 * Row holding only a GUID key named ID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class autogreeting
    {
        [Key]
        public Guid ID { get; set; }
    }
}
