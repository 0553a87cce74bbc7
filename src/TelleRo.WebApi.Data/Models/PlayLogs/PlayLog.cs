/*
 * Holds one play log entry: the bundle and player ids, a long Played value and a Urn string.
 */
using System;

namespace TelleRo.WebApi.Data.Models.PlayLogs
{
    public class PlayLog
    {
        public Guid BundleId { get; set; }

        public long Played { get; set; }

        public Guid PlayerId { get; set; }

        public string Urn { get; set; }
    }
}
