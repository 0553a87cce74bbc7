/*
 * Maps to CoreZoneLoops and stores a loop in a zone: Start and End as longs, a length in seconds,
 * and fixed-spots and overbookable flags.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    [Table("CoreZoneLoops")]
    public class corezoneloop
    {
        [Key]
        public Guid ZoneLoopID { get; set; }

        public Guid ZoneID { get; set; }

        public long Start { get; set; }

        public long End { get; set; }

        public int LengthS { get; set; }

        public bool FixedSpots { get; set; }

        public bool Overbookable { get; set; }
    }
}
