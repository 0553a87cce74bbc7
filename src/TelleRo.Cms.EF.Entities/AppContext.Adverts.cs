using System.Data.Entity;
using TelleRo.Cms.EF.Entities.AdvertSchedules;

namespace TelleRo.Cms.EF.Entities
{
    public partial class AppContext
    {
        public DbSet<AdvertPlaylist> AdvertPlaylists { get; set; }
        public DbSet<playerplaylist> playerplaylists { get; set; }
        public DbSet<ReelSchedule> ReelSchedules { get; set; }
        public DbSet<AdvertEventSchedule> AdvertEventSchedules { get; set; }
        public DbSet<AdvertEventPlayerMap> AdvertEventPlayerMaps { get; set; }
        public DbSet<AdvertIntervalMinutesSchedule> AdvertIntervalMinutesSchedules { get; set; }
        public DbSet<AdvertIntervalMinutesPlayerMap> AdvertIntervalMinutesPlayerMaps { get; set; }
        public DbSet<AdvertIntervalTracksSchedule> AdvertIntervalTracksSchedules { get; set; }
        public DbSet<AdvertIntervalTracksSchedulePlayerMap> AdvertIntervalTracksSchedulePlayerMaps { get; set; }
        public DbSet<AdvertExactTimeSchedule> AdvertExactTimeSchedules { get; set; }
        public DbSet<AdvertExactTimeSchedulePlayerMap> AdvertExactTimeSchedulePlayerMaps { get; set; }
    }
}
