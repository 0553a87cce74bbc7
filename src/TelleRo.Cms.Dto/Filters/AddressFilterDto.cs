/*
 * Address filter type; it declares no members.
 */
namespace TelleRo.Cms.Dto.Filters
{
    public class AddressFilterDto
    {
    }
}
