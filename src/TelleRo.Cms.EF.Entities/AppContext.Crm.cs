using System.Data.Entity;
using TelleRo.Cms.EF.Entities.PlaylistTracks;

namespace TelleRo.Cms.EF.Entities
{
    public partial class AppContext
    {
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
    }
}
