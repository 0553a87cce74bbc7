/*
 * Player event log entry with source, log and level numbers, an optional code, data and exception
 * text, and an optional logged time.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class coreeventlog
    {
        [Key]
        public Guid EventID { get; set; }

        public Guid PlayerID { get; set; }

        public int SourceID { get; set; }

        public int Log { get; set; }

        public int Level { get; set; }

        public int? Code { get; set; }

        public string Data { get; set; }

        public string Exception { get; set; }

        /// <summary>
        /// A nullable long, so an entry may lack a logged time.
        /// </summary>
        public long? LoggedUtc { get; set; }
    }
}
