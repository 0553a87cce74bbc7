/*
 * Settings for one player: a record id, the player id, a check delay, download and update windows
 * stored as TimeSpans, and a release type string.
 */
using System;

namespace TelleRo.WebApi.Data.Models.RemoteControl
{
    public class UpdateSettings
    {
        public Guid Id { get; set; }

        public Guid PlayerId { get; set; }

        public TimeSpan CheckDelay { get; set; }

        public TimeSpan DownloadStart { get; set; }

        public TimeSpan DownloadEnd { get; set; }

        public TimeSpan UpdateStart { get; set; }

        public TimeSpan UpdateEnd { get; set; }

        public string ReleaseType { get; set; }
    }
}
