/*
 * EF entity mapped to the players table, holding a player's identity, ownership, hardware and
 * activity fields, plus navigations to its PlayerData and its visitor statistics rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    [Table("players")]
    public class player
    {
        [Key]
        public Guid PlayerID { get; set; }

        public Guid? ClientID { get; set; }

        public string Name { get; set; }

        public Guid? CopyrightType { get; set; }

        public bool? State { get; set; }

        public string HardwareID { get; set; }

        public string APIVersion { get; set; }

        public string MAC { get; set; }

        /// <summary>
        /// FaceID, Registered and LastSeen are non-nullable, so unset values reach the database as
        /// Guid.Empty and DateTime.MinValue.
        /// </summary>
        public Guid FaceID { get; set; }

        public DateTime Registered { get; set; }

        public DateTime LastSeen { get; set; }

        public DateTime? LastAccessed { get; set; }

        public DateTime? LastPlaylistUpdate { get; set; }

        public long? FileSize { get; set; }

        public Guid? PointsTreeID { get; set; }

        public Guid? LicenseKey { get; set; }

        public string Group { get; set; }

        public string Client { get; set; }

        public string Address { get; set; }

        public string Description { get; set; }

        public string Settings { get; set; }

        public string Account { get; set; }

        public bool ReportDisabled { get; set; }

        public int Copyright { get; set; }

        public Guid? CompanyID { get; set; }

        public Guid? ConfigurationID { get; set; }

        /// <summary>
        /// Virtual so EF can lazy-load it through a proxy when proxies and lazy loading are
        /// enabled.
        /// </summary>
        public virtual PlayerData playerdata { get; set; }

        /// <summary>
        /// ForeignKey on a collection names the property on DbVisitorStatistics, so each statistics
        /// row points back here through its PlayerId.
        /// </summary>
        [ForeignKey("PlayerId")]
        public virtual ICollection<DbVisitorStatistics> VisitorStatistics { get; set; }
    }
}
