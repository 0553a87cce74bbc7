using System.Data.Entity;
using TelleRo.Cms.EF.Entities.DataUpdates;
using TelleRo.Cms.EF.Entities.LongRunningTasks;

namespace TelleRo.Cms.EF.Entities
{
    public partial class AppContext
    {
        public DbSet<UpdatesPcSettings> UpdatesPcSettings { get; set; }
        public DbSet<UpdatesPcTemplates> UpdatesPcTemplates { get; set; }
        public DbSet<UpdatesPlayerSettings> UpdatesPlayerSettings { get; set; }
        public DbSet<UpdatesPlaylists> UpdatesPlaylists { get; set; }
        public DbSet<UpdatesReelPlaylists> UpdatesReelPlaylists { get; set; }
        public DbSet<UpdatesSpecialPlaylists> UpdatesSpecialPlaylists { get; set; }
        public DbSet<UpdatesSurveys> UpdatesSurveys { get; set; }

        public DbSet<PlayerUpdate> PlayerUpdates { get; set; }
        public DbSet<PlayerUpdateFileContainerType> PlayerUpdateFileContainerTypes { get; set; }
        public DbSet<PlayerUpdateOsArch> PlayerUpdateOsArches { get; set; }
        public DbSet<PlayerUpdateOsType> PlayerUpdateOsTypes { get; set; }
        public DbSet<PlayerUpdateOsVersion> PlayerUpdateOsVersions { get; set; }
        public DbSet<PlayerUpdatePlayerType> PlayerUpdatePlayerTypes { get; set; }
        public DbSet<PlayerUpdateReleaseType> PlayerUpdateReleaseTypes { get; set; }

        public DbSet<LongRunningTaskEntity> LongRunningTasks { get; set; }
    }
}
