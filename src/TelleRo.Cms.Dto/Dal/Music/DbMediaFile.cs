/*
 * Media entry pairing a media name with a bool FileName flag.
 */
namespace TelleRo.Cms.Dto.Dal.Music
{
    public class DbMediaFile
    {
        public string MediaName { get; set; }

        public bool FileName { get; set; }
    }
}
