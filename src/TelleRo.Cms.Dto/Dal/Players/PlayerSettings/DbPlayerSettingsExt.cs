/*
 * Player settings plus a second DbPlayerSettings named Shedule and report settings.
 */
using TelleRo.WebApi.Data.Models.Players;

namespace TelleRo.Cms.Dto.Dal.Players.PlayerSettings
{
    public class DbPlayerSettingsExt : DbPlayerSettings
    {
        public DbPlayerSettings Shedule { get; set; }

        public PlayerReportSettings ReportSettings { get; set; }
    }
}
