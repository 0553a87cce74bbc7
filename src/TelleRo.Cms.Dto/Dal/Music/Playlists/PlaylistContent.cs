/*
 * One media item of a playlist: length in milliseconds, name, numeric type and FileName flag.
 */
namespace TelleRo.Cms.Dto.Dal.Music.Playlists
{
    public class PlaylistContent
    {
        public int DurationMs { get; set; }

        public string MediaName { get; set; }

        public int MediaType { get; set; }

        public bool FileName { get; set; }
    }
}
