using System.Data.Entity;

namespace TelleRo.Cms.EF.Entities
{
    public partial class AppContext
    {
        public DbSet<PcSurvey> PcSurveys { get; set; }
        public DbSet<PcSurveyAnswer> PcSurveyAnswers { get; set; }
        public DbSet<PcSurveyPcSurveyAnswerMap> PcSurveyPcSurveyAnswerMaps { get; set; }
        public DbSet<PcSurveyPlayerMap> PcSurveyPlayerMaps { get; set; }
        public DbSet<PcSurveyPlayerAnswer> PcSurveyPlayerAnswers { get; set; }
        public DbSet<PcUiTemplate> PcUiTemplates { get; set; }
        public DbSet<PcUiTemplatePlayer> PcUiTemplatePlayers { get; set; }
    }
}
