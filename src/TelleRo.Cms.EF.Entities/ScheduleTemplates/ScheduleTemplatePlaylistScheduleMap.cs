/*
 * Join row in ScheduleTemplateMaps linking templates to playlist schedules; the two long ids form
 * the composite key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities.ScheduleTemplates
{
    [Table("ScheduleTemplateMaps")]
    public class ScheduleTemplatePlaylistScheduleMap
    {
        [Key, Column(Order = 0)]
        public long ScheduleTemplateId { get; set; }

        [Key, Column(Order = 1)]
        public long PlaylistScheduleId { get; set; }
    }
}
