/*
 * Defines the Entity Framework 6 context for the CMS database and uses the MySQL provider
 * configuration named in the attribute. Each DbSet maps one table, and with pluralizing removed a
 * table takes its entity class name unless that class sets a Table name. The static constructor
 * turns off database initialization, so the schema must already exist and match this model.
 * Several internal IQueryable properties expose existing sets under other names, and three more
 * flatten Bundle's category collections into rows of the join tables that OnModelCreating
 * configures. Queries built on these properties are composed into SQL and run only when they are
 * enumerated.
 */
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using TelleRo.Cms.EF.Entities.AdvertSchedules;
using TelleRo.Cms.EF.Entities.DataUpdates;
using TelleRo.Cms.EF.Entities.Entities.ClientHomeFolder;
using TelleRo.Cms.EF.Entities.LongRunningTasks;
using TelleRo.Cms.EF.Entities.PlayerDistributives;
using TelleRo.Cms.EF.Entities.PlayerMultiscreen;
using TelleRo.Cms.EF.Entities.PlaylistTracks;
using TelleRo.Cms.EF.Entities.ScheduleTemplates;
using TelleRo.Cms.EF.Entities.Statistics;

namespace TelleRo.Cms.EF.Entities
{
    /// <summary>
    /// The CMS database (MariaDB through MySql.Data); the tables are made by schema.sql.
    /// </summary>
    [DbConfigurationType(typeof(MySql.Data.EntityFramework.MySqlEFConfiguration))]
    public class AppContext : DbContext
    {
        /// <summary>
        /// Runs once per AppDomain before the first instance is created, so the initializer setting
        /// below covers every context of this type.
        /// </summary>
        static AppContext()
        {
            // A null initializer stops EF from creating, checking or migrating the database. If
            // the tables differ from the model, the error surfaces only when a query or a save
            // reaches the mismatch.
            Database.SetInitializer<AppContext>(null);
        }

        /// <summary>
        /// With no argument, EF6 finds the connection by convention from the context's full type
        /// name. It uses a configured connection string of that name when one exists.
        /// </summary>
        public AppContext()
        {
        }

        /// <summary>
        /// Takes either a configured connection string name or a full connection string, and EF6
        /// tells the two apart by their form.
        /// </summary>
        public AppContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
        }

        /// <summary>
        /// A set's property name is only what callers query by. In EF6 Code First, the entity type
        /// determines the table, not the property name.
        /// </summary>
        public DbSet<player> players { get; set; }
        public DbSet<Bundle> bundles { get; set; }
        public DbSet<reel> reels { get; set; }
        public DbSet<CoreDesign> coredesigns { get; set; }
        public DbSet<Client> Clients { get; set; }
        /// <summary>
        /// Exposes the same query as Clients, typed as IQueryable so that code in this assembly
        /// reads through it without the DbSet add and remove methods.
        /// </summary>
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

        /// <summary>
        /// UpdatesPcSettings, UpdatesPcTemplates, UpdatesPlayerSettings, UpdatesPlaylists,
        /// UpdatesSpecialPlaylists and UpdatesSurveys each key a row by PlayerId alone. A player
        /// therefore has at most one stored UTC change time per data area, and no row at all where
        /// none was recorded.
        /// </summary>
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

        public DbSet<playerlicense> playerlicenses { get; set; }
        public DbSet<license> licenses { get; set; }
        public DbSet<license_pin> license_pin { get; set; }
        public DbSet<playerlimit> playerlimits { get; set; }
        public DbSet<PlayerData> playerdatas { get; set; }
        public DbSet<playeraddress> playeraddresses { get; set; }
        public DbSet<fm_screen_settings> fm_screen_settings { get; set; }
        public DbSet<playerproperty> playerproperties { get; set; }
        public DbSet<lookup_properties> lookup_properties { get; set; }
        public DbSet<playergroup> playergroups { get; set; }
        public DbSet<currentclientsforplayer> currentclientsforplayers { get; set; }
        public DbSet<PlayerExclusion> PlayerExclusion { get; set; }
        public DbSet<PlayerExclusionMap> PlayerExclusionMap { get; set; }
        public DbSet<playerschedule> playerschedules { get; set; }
        public DbSet<playerstatus> playerstatus { get; set; }
        public DbSet<playersetting> playersettings { get; set; }
        public DbSet<playercurrentplaylist> playercurrentplaylist { get; set; }
        public DbSet<playerhasplaylist> playerhasplaylist { get; set; }
        public DbSet<playerparentlist> playerparentlist { get; set; }
        public DbSet<playertask> playertasks { get; set; }
        public DbSet<playerfile> playerfiles { get; set; }
        public DbSet<PcBackofficeSettings> PcBackofficeSettings { get; set; }
        public DbSet<PcBackofficeSettingsPlayersMap> PcBackofficeSettingsPlayersMap { get; set; }
        public DbSet<PlayerMultiscreenSettingsEntity> PlayerMultiscreenSettingsEntities { get; set; }
        public DbSet<PlayerMultiscreenSettingsEntityPlayerEntityMap> PlayerMultiscreenSettingsEntityPlayerEntityMap { get; set; }
        public DbSet<PlayerMultiscreenMediaExtEntity> PlayerMultiscreenMediaExtEntities { get; set; }
        /// <summary>
        /// The property name differs from its entity type, PlayerMultiscreenLayoutSettingsEntity.
        /// The table still follows the entity class, so renaming this property does not rename the
        /// table.
        /// </summary>
        public DbSet<PlayerMultiscreenLayoutSettingsEntity> PlayerMultiscreenSettings { get; set; }
        /// <summary>
        /// This set also holds PlayerMultiscreenLayoutPlayerMap rows despite its longer name. Look
        /// up the entity type, not the property name, to find the table.
        /// </summary>
        public DbSet<PlayerMultiscreenLayoutPlayerMap> PlayerMultiscreenSettingsEntityPlayerEntityMaps { get; set; }
        public DbSet<playerspecialeventplaylist> playerspecialeventplaylists { get; set; }
        public DbSet<programupdated> programupdateds { get; set; }
        public DbSet<PlayerScreenSettings> PlayerScreenSettings { get; set; }
        public DbSet<PlayerScreenOrientation> PlayerScreenOrientations { get; set; }
        public DbSet<PlayerMultiscreenMode> PlayerMultiscreenModes { get; set; }
        public DbSet<point> points { get; set; }
        public DbSet<pointtype> pointtypes { get; set; }
        public DbSet<playerlicensemap> playerlicensemaps { get; set; }
        public DbSet<playermacaddress> playermacaddresses { get; set; }
        public DbSet<playerserialnumber> playerserialnumbers { get; set; }
        public DbSet<Account> Accounts { get; set; }
        public DbSet<Zone> Zones { get; set; }
        public DbSet<Property> Properties { get; set; }
        public DbSet<AttributeValue> AttributeValues { get; set; }
        public DbSet<PlayerAttribute> Attributes { get; set; }
        public DbSet<AssignedBundle> AssignedBundles { get; set; }
        public DbSet<autogreeting> autogreetings { get; set; }
        public DbSet<playergooglecategory> playergooglecategories { get; set; }
        public DbSet<company> companies { get; set; }
        public DbSet<playermsadsettings> playermsadsettings { get; set; }
        public DbSet<playerconfiguration> playerconfigurations { get; set; }
        public DbSet<configuration> configurations { get; set; }

        /// <summary>
        /// These three sets hold the category rows themselves. Which bundles carry which categories
        /// is stored in the join tables set up in OnModelCreating and read through the flattened
        /// queries below.
        /// </summary>
        public DbSet<PlaylistCategoryGenre> PlaylistCategoryGenres { get; set; }
        public DbSet<PlaylistCategoryMood> PlaylistCategoryMoods { get; set; }
        public DbSet<PlaylistCategoryBuisnessType> PlaylistCategoryBuisnessTypes { get; set; }
        public DbSet<specialeventsplaylists> specialeventsplaylists { get; set; }
        public DbSet<corezoneloop> corezoneloops { get; set; }
        public DbSet<corezoneloopspot> corezoneloopspots { get; set; }
        public DbSet<corezonelayout> corezonelayouts { get; set; }
        public DbSet<ReelPlaylistFolderMap> ReelPlaylistFolderMaps { get; set; }
        public DbSet<ClientHomeFolder> ClientHomeFolders { get; set; }

        /// <summary>
        /// Advert schedules come as pairs of a schedule set and a player map set. The event,
        /// interval-minutes and exact-time maps key on ScheduleId plus PlayerId, so one schedule
        /// can reach many players and one player many schedules.
        /// </summary>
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

        /// <summary>
        /// Survey-answer links and survey-player links use two-part keys. Player answers key on
        /// survey, answer and player together, so one player may hold several answers to a survey
        /// but each answer only once.
        /// </summary>
        public DbSet<PcSurvey> PcSurveys { get; set; }
        public DbSet<PcSurveyAnswer> PcSurveyAnswers { get; set; }
        public DbSet<PcSurveyPcSurveyAnswerMap> PcSurveyPcSurveyAnswerMaps { get; set; }
        public DbSet<PcSurveyPlayerMap> PcSurveyPlayerMaps { get; set; }
        public DbSet<PcSurveyPlayerAnswer> PcSurveyPlayerAnswers { get; set; }
        public DbSet<PcUiTemplate> PcUiTemplates { get; set; }
        public DbSet<PcUiTemplatePlayer> PcUiTemplatePlayers { get; set; }

        public DbSet<coreeventlog> coreeventlogs { get; set; }
        public DbSet<coreeventsource> coreeventsources { get; set; }
        public DbSet<coreplaylog> coreplaylogs { get; set; }
        public DbSet<remote_ctrl_log> remote_ctrl_logs { get; set; }
        public DbSet<RemoteCtrlSettings> RemoteCtrlSettings { get; set; }
        public DbSet<DbVisitorStatistics> VisitorStatistics { get; set; }
        public DbSet<PlayerTrafficCounterEntity> PlayerTrafficCounters { get; set; }

        public DbSet<crm_client> crm_clients { get; set; }
        public DbSet<crm_contact> crm_contacts { get; set; }
        public DbSet<crm_contact_department> crm_contact_department { get; set; }
        public DbSet<crm_contact_employee_status> crm_contact_employee_status { get; set; }
        public DbSet<crm_contact_employee_type> crm_contact_employee_type { get; set; }
        public DbSet<copyright_types> copyright_types { get; set; }
        public DbSet<bundle_settings> bundle_settings { get; set; }
        public DbSet<designsbanned> designsbanneds { get; set; }
        public DbSet<PlaylistTrackLimitations> PlaylistTrackLimitations { get; set; }
        public DbSet<PlaylistTrackUrlEntity> PlaylistTrackUrlEntities { get; set; }

        /// <summary>
        /// These internal aliases return the same query as the set they name, under the name that
        /// code in this assembly uses, and hide the DbSet write methods.
        /// </summary>
        internal IQueryable<corezonelayout> corezonelayout => corezonelayouts;
        internal IQueryable<playlistext> playlists => playlistexts;
        internal IQueryable<Bundle> Bundles => bundles;
        /// <summary>
        /// The name teams reads from the Tags set, and its rows are TagEntity despite the different
        /// name.
        /// </summary>
        internal IQueryable<TagEntity> teams => Tags;
    

        /// <summary>
        /// Flattens each bundle's genre collection into one row per bundle-genre pair, taking
        /// PlaylistId from BundleID and GenreId from the genre's GenreId. EF turns the SelectMany
        /// into a join through the PlaylistCategoriesGenrePlaylistMap table. For example, a bundle
        /// linked to genres 3 and 7 yields two rows, (bundle, 3) and (bundle, 7), and a bundle with
        /// no genres yields none.
        /// </summary>
        internal IQueryable<PlaylistCategoriesGenrePlaylistMap> PlaylistCategoriesGenrePlaylistMaps =>
            bundles.SelectMany(b => b.PlaylistCategoriesGenres, (b, c) => new PlaylistCategoriesGenrePlaylistMap { PlaylistId = b.BundleID, GenreId = c.GenreId });

        /// <summary>
        /// Flattens moods the same way, but reads the mood key from Id rather than from a
        /// GenreId-style property. One row results per bundle-mood pair.
        /// </summary>
        internal IQueryable<PlaylistCategoriesMoodPlaylistMap> PlaylistCategoriesMoodPlaylistMaps =>
            bundles.SelectMany(b => b.PlaylistCategoriesMoods, (b, c) => new PlaylistCategoriesMoodPlaylistMap { PlaylistId = b.BundleID, MoodId = c.Id });

        /// <summary>
        /// Flattens business types the same way, with the key read from the category's Id. One row
        /// results per bundle-business-type pair.
        /// </summary>
        internal IQueryable<PlaylistCategoriesBuisnessTypePlaylistMap> PlaylistCategoriesBuisnessTypePlaylistMaps =>
            bundles.SelectMany(b => b.PlaylistCategoriesBuisnessTypes, (b, c) => new PlaylistCategoriesBuisnessTypePlaylistMap { PlaylistId = b.BundleID, BuisnessTypeId = c.Id });

    

        /// <summary>
        /// EF runs this once per context type when it first builds the model and caches the result,
        /// so changes here take effect only in a new AppDomain.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without this, EF6 pluralizes table names derived from classes, so an entity named
            // player would map to players. Removing the convention keeps table names equal to
            // class names.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // Maps Bundle's genres as many-to-many with no back-reference on the genre side. The
            // join table keeps the bundle key in PlaylistId and the genre key in GenreId. These
            // column names must match the database exactly, because initialization is off and
            // nothing checks them ahead of use.
            modelBuilder.Entity<Bundle>().HasMany(b => b.PlaylistCategoriesGenres).WithMany()
                .Map(m => m.ToTable("PlaylistCategoriesGenrePlaylistMap").MapLeftKey("PlaylistId").MapRightKey("GenreId"));
            // Uses the same mapping for moods, with the bundle key in PlaylistId and the mood key
            // in MoodId.
            modelBuilder.Entity<Bundle>().HasMany(b => b.PlaylistCategoriesMoods).WithMany()
                .Map(m => m.ToTable("PlaylistCategoriesMoodPlaylistMap").MapLeftKey("PlaylistId").MapRightKey("MoodId"));
            // Uses the same mapping for business types, with the key column spelled BuisnessTypeId
            // as in the table.
            modelBuilder.Entity<Bundle>().HasMany(b => b.PlaylistCategoriesBuisnessTypes).WithMany()
                .Map(m => m.ToTable("PlaylistCategoriesBuisnessTypePlaylistMap").MapLeftKey("PlaylistId").MapRightKey("BuisnessTypeId"));
            base.OnModelCreating(modelBuilder);
        }
    }
}
