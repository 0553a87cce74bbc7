/*
 * Adds no members and gives the buisness-type category repository its own type.
 */
namespace TelleRo.WebApi.Data.Repositories
{
    public interface IPlaylistCategoryBuisnessTypesRepository : IPlaylistCategoryRepository
    {
    }
}
