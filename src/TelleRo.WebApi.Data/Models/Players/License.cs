/*
 * License view model combining license fields with customer name, number and workplace; LicenseId
 * and LicenseKey are both Guids, unlike the int Id on playerlicense.
 */
using System;

namespace TelleRo.WebApi.Data.Models.Players
{
    public class License
    {
        public Guid LicenseId { get; set; }

        public Guid PlayerId { get; set; }

        public Guid LicenseKey { get; set; }

        public string LicenseName { get; set; }

        public bool LicenseActive { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Nullable longs, as in playerlicense's CreateDate and ExpireDate.
        /// </summary>
        public long? CreateDate { get; set; }

        public long? ExpireDate { get; set; }

        public Guid OwnerClientId { get; set; }

        public Guid CustomerClientId { get; set; }

        public string CustomerName { get; set; }

        public string CustomerNumber { get; set; }

        public Guid CustomerWorkplaceId { get; set; }
    }
}
