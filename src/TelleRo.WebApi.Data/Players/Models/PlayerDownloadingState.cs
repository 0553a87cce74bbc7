/*
 * Download progress snapshot: a processing flag, downloaded and total counts, and an error count.
 */
namespace TelleRo.WebApi.Data.Players.Models
{
    public class PlayerDownloadingState
    {
        public bool Processing { get; set; }

        public int Downloaded { get; set; }

        public int Total { get; set; }

        public int ErrorCount { get; set; }
    }
}
