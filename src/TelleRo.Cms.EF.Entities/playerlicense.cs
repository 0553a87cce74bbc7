/*
 * License row keyed by LicenseKey, tying it to one player and an owner client; Id is an ordinary
 * column, not the key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playerlicense
    {
        [Key]
        public Guid LicenseKey { get; set; }

        public Guid PlayerID { get; set; }

        public int Id { get; set; }

        public Guid OwnerClientId { get; set; }

        public bool LicenseActive { get; set; }

        /// <summary>
        /// Both dates are nullable longs; this class fixes no unit for them.
        /// </summary>
        public long? CreateDate { get; set; }

        public long? ExpireDate { get; set; }

        public string LicenseEmail { get; set; }

        public string LicenseName { get; set; }
    }
}
