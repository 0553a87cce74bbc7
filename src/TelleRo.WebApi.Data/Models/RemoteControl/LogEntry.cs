/*
 * Remote control log model with the same fields as remote_ctrl_log, except that a SourceName
 * string takes the place of the source navigation.
 */
using System;

namespace TelleRo.WebApi.Data.Models.RemoteControl
{
    public class LogEntry
    {
        public long Id { get; set; }

        public Guid PlayerId { get; set; }

        public int Code { get; set; }

        public string Data { get; set; }

        public int Level { get; set; }

        public int SourceId { get; set; }

        public string SourceName { get; set; }

        public DateTime LoggedUtc { get; set; }
    }
}
