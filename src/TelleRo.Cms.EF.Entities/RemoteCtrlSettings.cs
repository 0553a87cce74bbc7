/*
 * Per-player remote control settings: a check delay, download and update windows as TimeSpan
 * values, and a release type string.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class RemoteCtrlSettings
    {
        [Key]
        public Guid Id { get; set; }

        public Guid PlayerId { get; set; }

        public long CheckDelay { get; set; }

        public TimeSpan DownloadStart { get; set; }

        public TimeSpan DownloadEnd { get; set; }

        public TimeSpan UpdateStart { get; set; }

        public TimeSpan UpdateEnd { get; set; }

        public string ReleaseType { get; set; }
    }
}
