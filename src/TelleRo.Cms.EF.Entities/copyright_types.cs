using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class copyright_types
    {
        [Key]
        public Guid CopyrightTypeId { get; set; }

        public Guid GroupId { get; set; }
    }
}
