/*
 * Genre is 0 and so the default; BuisnessType is 1 and Mood is 2.
 */
namespace TelleRo.WebApi.Data.PlaylistCategories.Models
{
    public enum PlaylistCategoryKind
    {
        Genre,
        BuisnessType,
        Mood
    }
}
