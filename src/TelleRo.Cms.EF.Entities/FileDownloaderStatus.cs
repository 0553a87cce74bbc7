/*
 * Numbered from 1, so the default value 0 names no status.
 */
namespace TelleRo.Cms.EF.Entities
{
    public enum FileDownloaderStatus
    {
        Started = 1,
        Downloading = 2
    }
}
