using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class playerstatus
    {
        [Key]
        public Guid PlayerID { get; set; }

        public bool Status { get; set; }

        public Guid? CopyrightTypeId { get; set; }

        /// <summary>
        /// These counters are nullable, so a missing value stays distinct from zero.
        /// </summary>
        public int? DownloadStatus { get; set; }

        public int? DownloadProcessed { get; set; }

        public int? DownloadTotal { get; set; }

        public int? ErrorCount { get; set; }
    }
}
