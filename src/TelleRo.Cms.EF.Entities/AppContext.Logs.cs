using System.Data.Entity;
using TelleRo.Cms.EF.Entities.Statistics;

namespace TelleRo.Cms.EF.Entities
{
    public partial class AppContext
    {
        public DbSet<coreeventlog> coreeventlogs { get; set; }
        public DbSet<coreeventsource> coreeventsources { get; set; }
        public DbSet<coreplaylog> coreplaylogs { get; set; }
        public DbSet<remote_ctrl_log> remote_ctrl_logs { get; set; }
        public DbSet<RemoteCtrlSettings> RemoteCtrlSettings { get; set; }
        public DbSet<DbVisitorStatistics> VisitorStatistics { get; set; }
        public DbSet<PlayerTrafficCounterEntity> PlayerTrafficCounters { get; set; }
    }
}
