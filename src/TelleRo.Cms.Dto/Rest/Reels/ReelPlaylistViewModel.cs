/*
 * Reel playlist view model type; it declares no members.
 */
namespace TelleRo.Cms.Dto.Rest.Reels
{
    public class ReelPlaylistViewModel
    {
    }
}
