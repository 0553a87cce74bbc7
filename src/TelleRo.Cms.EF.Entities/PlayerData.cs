/*
 * Extra per-player data: store number, subdivision code, UTC offset, local time, offline state and
 * report settings. Each row shares its key with the player row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class PlayerData
    {
        /// <summary>
        /// The key is also the foreign key to player, so there is at most one row per player.
        /// </summary>
        [Key, ForeignKey(nameof(player))]
        public Guid PlayerID { get; set; }

        public int? StoreNumber { get; set; }

        public string SubdivisionCode { get; set; }

        public bool RemoteScheduleControlAllowed { get; set; }

        public int UtcOffsetMinutes { get; set; }

        public DateTime LocalDateTime { get; set; }

        public bool IsPlayerOffline { get; set; }

        public string ReportEmail { get; set; }

        public int ReportPlayerOfflineTimeoutMinutes { get; set; }

        public virtual player player { get; set; }
    }
}
