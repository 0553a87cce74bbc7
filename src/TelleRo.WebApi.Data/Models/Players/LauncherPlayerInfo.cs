/*
 * Identifies a player for a launcher by its id, its name and a hardware id string.
 */
using System;

namespace TelleRo.WebApi.Data.Models.Players
{
    public class LauncherPlayerInfo
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string HardwareId { get; set; }
    }
}
