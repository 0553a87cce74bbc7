/*
 * Download status holding a nullable date, a nullable Downloaded flag and a player name.
 */
using System;

namespace TelleRo.WebApi.Data.Repositories
{
    public class TrackDownladStatus
    {

        public DateTime? DownloadDateTime { get; set; }
        public bool? Downloaded { get; set; }
        public string PlayerName { get; set; }
    }
}
