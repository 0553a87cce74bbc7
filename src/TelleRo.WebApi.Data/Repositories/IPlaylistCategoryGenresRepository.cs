/*
 * Adds no members and gives the genre category repository its own type.
 */
namespace TelleRo.WebApi.Data.Repositories
{
    public interface IPlaylistCategoryGenresRepository : IPlaylistCategoryRepository
    {
    }
}
