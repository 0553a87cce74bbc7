/*
 * Multiscreen settings record for a player and client, with creator and updater fields, a data
 * string, an integer status and layout ID, and xip.
 */
using System;

namespace TelleRo.WebApi.Data.Models.Players.MultiscreenLayouts
{
    public class PlayerMultiscreenSettings
    {
        public Guid Id { get; set; }

        public Guid clientId { get; set; }

        public Guid playerId { get; set; }

        public string createdBy { get; set; }

        public DateTime createdTime { get; set; }

        public string updatedBy { get; set; }

        /// <summary>
        /// Nullable, unlike createdTime.
        /// </summary>
        public DateTime? updatedTime { get; set; }

        public string data { get; set; }

        public int status { get; set; }

        public string xip { get; set; }

        public int LayoutID { get; set; }
    }
}
