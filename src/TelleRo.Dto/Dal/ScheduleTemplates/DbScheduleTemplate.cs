using System;

namespace TelleRo.Dto.Dal.ScheduleTemplates
{
    public class DbScheduleTemplate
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
