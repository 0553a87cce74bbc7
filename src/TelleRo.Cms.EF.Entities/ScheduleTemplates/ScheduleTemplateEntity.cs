using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities.ScheduleTemplates
{
    [Table("ScheduleTemplates")]
    public class ScheduleTemplateEntity
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public Guid OwnedByClientId { get; set; }

        public Guid? CopyrightTypeId { get; set; }

        public Guid CreatedByUserId { get; set; }

        public DateTime CreatedAtUtc { get; set; }

        public DateTime UpdatedAtUtc { get; set; }
    }
}
