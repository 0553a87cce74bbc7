/*
 * Adds no members and gives the mood category repository its own type.
 */
namespace TelleRo.WebApi.Data.Repositories
{
    public interface IPlaylistCategoryMoodsRepository : IPlaylistCategoryRepository
    {
    }
}
