using System.Linq;
using System.Data.Entity;
using TelleRo.Cms.EF.Entities.PlayerMultiscreen;

namespace TelleRo.Cms.EF.Entities
{
    public partial class AppContext
    {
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
        public DbSet<PlayerMultiscreenLayoutSettingsEntity> PlayerMultiscreenSettings { get; set; }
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

        internal IQueryable<corezonelayout> corezonelayout => corezonelayouts;
        internal IQueryable<playlistext> playlists => playlistexts;
        internal IQueryable<Bundle> Bundles => bundles;
        internal IQueryable<security_objects> SecurityObjects => security_objects;
        internal IQueryable<TagEntity> teams => Tags;
    }
}
