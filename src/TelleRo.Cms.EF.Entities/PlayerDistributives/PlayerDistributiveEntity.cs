/*
 * Maps to PlayerDistributives and describes one player build. It records versions, file names, a
 * SHA-1 checksum, release and update times, the author and an archive flag.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities.PlayerDistributives
{
    [Table("PlayerDistributives")]
    public class PlayerDistributiveEntity
    {
        public long Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Holds a platform id, of the same long type as PlayerDistributivePlatform.Id.
        /// </summary>
        public long PlatformId { get; set; }

        public string OsVersion { get; set; }

        public string PlayerVersion { get; set; }

        public string PlayerDistributiveFileName { get; set; }

        public string UserManualFileName { get; set; }

        public string SHA1CheckSum { get; set; }

        public DateTime ReleasedDateUtc { get; set; }

        public DateTime UpdatedAt { get; set; }

        public Guid UserId { get; set; }

        public bool Archived { get; set; }
    }
}
