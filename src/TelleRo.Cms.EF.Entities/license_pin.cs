/*
 * Maps each license key, as primary key, to exactly one integer PIN.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class license_pin
    {
        [Key]
        public Guid LicenseKey { get; set; }

        public int Pin { get; set; }
    }
}
