/*
 * Carries a player's diagnostic summary: id, name, API version, last seen time, online flag and
 * error count.
 */
using System;

namespace TelleRo.Dto.Dal.Players
{
    public class PlayerDiagnosticsInfo
    {
        public Guid PlayerId { get; set; }

        public string Name { get; set; }

        public string ApiVersion { get; set; }

        public DateTime LastSeen { get; set; }

        public bool IsOnline { get; set; }

        public int ErrorCount { get; set; }
    }
}
