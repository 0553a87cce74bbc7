/*
 * Maps an app-assigned LicenseID to a MAC address ID and a serial ID; with no navigations, EF
 * defines no relationship from them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playerlicensemap
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int LicenseID { get; set; }

        public int MacAddressId { get; set; }

        public int SerialId { get; set; }
    }
}
