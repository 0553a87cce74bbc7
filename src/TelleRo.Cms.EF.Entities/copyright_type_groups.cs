using System;

namespace TelleRo.Cms.EF.Entities
{
    public class copyright_type_groups
    {
        public Guid Id { get; set; }

        public string Title { get; set; }

        public int Order { get; set; }
    }
}
