/*
 * Reel playlist state, holding only whether it is archived.
 */
namespace TelleRo.Cms.Dto.Dal.Reels
{
    public class DbReelPlaylist
    {
        public bool IsArchived { get; set; }
    }
}
