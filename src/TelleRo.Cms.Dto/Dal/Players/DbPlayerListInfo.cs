/*
 * Row for a player list view. It combines identity, client and group names, online and access
 * times, file size, volumes, download progress, settings text, license data, and collections of
 * playlists, schedules and exclusions. The license appears twice, as flat License* fields and as
 * the DbLicenseSettings in Licensing; nothing here keeps them in step, so whoever fills the object
 * must set both.
 */
using System;
using System.Collections.Generic;
using TelleRo.Cms.Dto.Dal.Players.PlayerSettings;

namespace TelleRo.Cms.Dto.Dal.Players
{
    public class DbPlayerListInfo
    {
        /// <summary>
        /// PlayerId and Id are both Guids; the class neither links nor checks them.
        /// </summary>
        public Guid PlayerId { get; set; }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Address { get; set; }

        public string Description { get; set; }

        public string Account { get; set; }

        public Guid? ClientId { get; set; }

        public string ClientName { get; set; }

        public Guid? CurrentClientId { get; set; }

        public string GroupName { get; set; }

        public bool IsOnline { get; set; }

        public DateTime? LastAccessed { get; set; }

        public DateTime? LastPlaylistUpdate { get; set; }

        public long? FileSize { get; set; }

        public DateTime Registered { get; set; }

        public int VideoVolume { get; set; }

        public int AudioVolume { get; set; }

        public int DownloadProcessed { get; set; }

        public string Settings { get; set; }

        public bool LicenseActive { get; set; }

        public DateTime LicenseCreateDate { get; set; }

        public DateTime LicenseExpireDate { get; set; }

        public string LicenseName { get; set; }

        public string LicensingEmail { get; set; }

        public DbLicenseSettings Licensing { get; set; }

        public DbPlayerList[] PlayerLists { get; set; }

        public IEnumerable<DbPlayerSchedules> Schedules { get; set; }

        public IEnumerable<DbPlayerExclusion> Exclusions { get; set; }

        /// <summary>
        /// One playlist entry of the player. Its Schedules holds Guids of the same type as
        /// DbPlayerSchedules.Id, and IsCurrent flags the entry.
        /// </summary>
        public class DbPlayerList
        {
            public Guid PhpId { get; set; }

            public Guid PlayListId { get; set; }

            public string PlayListName { get; set; }

            public string PlayListColor { get; set; }

            public DateTime PlayListModifiedDate { get; set; }

            public bool IsCurrent { get; set; }

            public Guid[] Schedules { get; set; }

            public bool LoadFromReserv { get; set; }
        }
    }
}
