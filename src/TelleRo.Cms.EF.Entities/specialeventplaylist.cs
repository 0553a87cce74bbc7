/*
 * Entity keyed by SpecialeventplaylistId with a name and integer TypeId and Version that this
 * class does not constrain.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class specialeventplaylist
    {
        [Key]
        public Guid SpecialeventplaylistId { get; set; }

        public string Name { get; set; }

        public int TypeId { get; set; }

        public int Version { get; set; }
    }
}
