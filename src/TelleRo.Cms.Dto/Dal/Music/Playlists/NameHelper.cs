/*
 * Returns the text before the first '|', e.g. "a|b" gives "a"; null stays null.
 */
namespace TelleRo.Cms.Dto.Dal.Music.Playlists
{
    public static class NameHelper
    {
        public static string SplitNameOfPlaylistEntity(string name)
        {
            return name?.Split('|')[0];
        }
    }
}
