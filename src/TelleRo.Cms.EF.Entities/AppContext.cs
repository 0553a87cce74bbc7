using System.Linq;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using TelleRo.Cms.EF.Entities.PlayerDistributives;
using TelleRo.Cms.EF.Entities.ScheduleTemplates;

namespace TelleRo.Cms.EF.Entities
{
    /// <summary>
    /// The CMS database (MariaDB through MySql.Data); the tables are made by schema.sql.
    /// </summary>
    [DbConfigurationType(typeof(MySql.Data.EntityFramework.MySqlEFConfiguration))]
    public partial class AppContext : DbContext
    {
        static AppContext()
        {
            Database.SetInitializer<AppContext>(null);
        }

        public AppContext()
        {
        }

        public AppContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
        }

        public DbSet<player> players { get; set; }
        public DbSet<Bundle> bundles { get; set; }
        public DbSet<reel> reels { get; set; }
        public DbSet<CoreDesign> coredesigns { get; set; }
        public DbSet<Client> Clients { get; set; }
        internal IQueryable<Client> clients => Clients;
        public DbSet<UserAccount> UserAccounts { get; set; }
        public DbSet<AllowedCopyright> AllowedCopyright { get; set; }
        public DbSet<pointstree> pointstrees { get; set; }
        public DbSet<ReelPlaylistFolder> ReelPlaylistFolders { get; set; }
        public DbSet<security_objects> security_objects { get; set; }
        public DbSet<security_user_permissions> security_user_permissions { get; set; }
        public DbSet<TagEntity> Tags { get; set; }
        public DbSet<PlayerTagMap> PlayerTagMaps { get; set; }
        public DbSet<PlaylistTagMap> PlaylistTagMaps { get; set; }
        public DbSet<playlistext> playlistexts { get; set; }
        public DbSet<copyright_type_groups> copyright_type_groups { get; set; }

        public DbSet<ScheduleTemplateEntity> ScheduleTemplates { get; set; }
        public DbSet<PlaylistScheduleEntity> PlaylistSchedules { get; set; }
        public DbSet<ScheduleTemplatePlaylistScheduleMap> ScheduleTemplateMaps { get; set; }
        public DbSet<PlayerDistributiveEntity> PlayerDistributives { get; set; }
        public DbSet<PlayerDistributivePlatform> PlayerDistributivePlatforms { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            OnPlaylistsModelCreating(modelBuilder);
            base.OnModelCreating(modelBuilder);
        }
    }
}
