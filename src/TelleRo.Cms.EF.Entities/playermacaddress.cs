/*
 * Lookup from an app-assigned MacAddressId to its MAC string; playerlicensemap.MacAddressId holds
 * these IDs by value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playermacaddress
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int MacAddressId { get; set; }

        public string MacAddress { get; set; }
    }
}
