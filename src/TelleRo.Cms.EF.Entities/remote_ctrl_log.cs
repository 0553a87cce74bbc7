/*
 * Log entity whose long Id is the key and store-generated by EF convention; SourceId is the
 * foreign key behind the coreeventsource navigation.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class remote_ctrl_log
    {
        public long Id { get; set; }

        public Guid PlayerId { get; set; }

        public int Code { get; set; }

        public string Data { get; set; }

        public int Level { get; set; }

        public int SourceId { get; set; }

        public DateTime LoggedUtc { get; set; }

        [ForeignKey(nameof(SourceId))]
        public coreeventsource coreeventsource { get; set; }
    }
}
