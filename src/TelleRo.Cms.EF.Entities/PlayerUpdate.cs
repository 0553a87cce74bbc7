/*
 * Describes one player update package: its type, version, release, player and OS targets, file
 * name, size in bytes, checksum, description and creation time.
 */
using System;

namespace TelleRo.Cms.EF.Entities
{
    public class PlayerUpdate
    {
        public Guid Id { get; set; }

        /// <summary>
        /// These fields are strings, matching the string keys of the PlayerUpdate lookup entities.
        /// </summary>
        public string Type { get; set; }

        public string Version { get; set; }

        public string ReleaseType { get; set; }

        public string PlayerType { get; set; }

        public string OsType { get; set; }

        public string OsArch { get; set; }

        public string OsVersion { get; set; }

        public string Filename { get; set; }

        public long SizeBytes { get; set; }

        public string Checksum { get; set; }

        public string Description { get; set; }

        public DateTime Created { get; set; }
    }
}
