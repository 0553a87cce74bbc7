/*
 * Display state of a player: name, last-seen time, status text, color and comment.
 */
using System;

namespace TelleRo.Cms.Dto.Dal.Players.PlayerSettings
{
    public class DbPlayerInformation
    {
        public Guid PlayerId { get; set; }

        public string PlayerName { get; set; }

        public DateTime LastSeen { get; set; }

        public string Status { get; set; }

        public string Color { get; set; }

        public string Comment { get; set; }
    }
}
