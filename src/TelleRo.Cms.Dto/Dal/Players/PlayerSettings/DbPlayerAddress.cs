/*
 * Player's address card. It holds name, group, client, address, settings, contact details, place,
 * room and optional coordinates, plus a parent node id and nested PlayerInformation. It also
 * carries license, MAC and serial entries, each with an int id, and the customer's client id, name
 * and number.
 */
using System;

namespace TelleRo.Cms.Dto.Dal.Players.PlayerSettings
{
    public class DbPlayerAddress
    {
        public Guid PlayerId { get; set; }

        public string Name { get; set; }

        public string Group { get; set; }

        public string Client { get; set; }

        public string Address { get; set; }

        public string Settings { get; set; }

        public string ContactEmail { get; set; }

        public string ContactName { get; set; }

        public string ContactPhone { get; set; }

        public string PlaceName { get; set; }

        public string Room { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public Guid ParentNodeId { get; set; }

        public DbPlayerInformation PlayerInformation { get; set; }

        public int LicenseId { get; set; }

        public string LicenseName { get; set; }

        public bool LicenseActive { get; set; }

        /// <summary>
        /// Nullable long, which ToDateTime(long?) turns into a DateTime? that keeps null;
        /// DbPlayerListInfo holds the same date as a DateTime.
        /// </summary>
        public long? LicenseExpireDate { get; set; }

        public int MacId { get; set; }

        public string MacAddress { get; set; }

        public int SerialId { get; set; }

        public string SerialAddress { get; set; }

        public Guid CustomerClientId { get; set; }

        public string CustomerName { get; set; }

        public string CustomerNumber { get; set; }
    }
}
