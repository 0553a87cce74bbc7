/*
 * Groups playlist categories into three arrays: buisness types, genres and moods.
 */
namespace TelleRo.WebApi.Data.PlaylistCategories.Models
{
    public class PlaylistCategoriesModel
    {
        /// <summary>
        /// Every array starts empty, so a fresh instance can be enumerated without null checks,
        /// although the setters can still assign null.
        /// </summary>
        public PlaylistCategoriesModel()
        {
            Genres = new PlaylistCategoryModel[0];
            Moods = new PlaylistCategoryModel[0];
            BuisnessTypes = new PlaylistCategoryModel[0];
        }

        public PlaylistCategoryModel[] BuisnessTypes { get; set; }

        public PlaylistCategoryModel[] Genres { get; set; }

        public PlaylistCategoryModel[] Moods { get; set; }
    }
}
