/*
 * Player download progress: a status code with processed and total counts.
 */
namespace TelleRo.Cms.Dto.Dal.Players
{
    public class DbPlayerDownloadStatus
    {
        public int DownloadStatus { get; set; }

        public int DownloadProcessed { get; set; }

        public int DownloadTotal { get; set; }
    }
}
