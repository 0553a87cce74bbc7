/*
 * Lookup from an app-assigned SerialId to its serial string; playerlicensemap.SerialId holds these
 * IDs by value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playerserialnumber
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int SerialId { get; set; }

        public string SerialNumber { get; set; }
    }
}
