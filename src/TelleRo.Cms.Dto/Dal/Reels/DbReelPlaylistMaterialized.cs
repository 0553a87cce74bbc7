/*
 * Subtype of DbReelPlaylist that adds no members of its own.
 */
namespace TelleRo.Cms.Dto.Dal.Reels
{
    public class DbReelPlaylistMaterialized : DbReelPlaylist
    {
    }
}
