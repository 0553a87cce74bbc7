/*
 * Event log view model; LoggedUtc is a long here, unlike the DateTime in LogEntry and
 * remote_ctrl_log.
 */
namespace TelleRo.WebApi.Data.Models.EventLog
{
    public class EventLogViewModel
    {
        public int Code { get; set; }

        public string Data { get; set; }

        public string EventSource { get; set; }

        public string Exception { get; set; }

        public int Level { get; set; }

        public long LoggedUtc { get; set; }
    }
}
