/*
 * Declares a view model for designs that has no members.
 */
namespace TelleRo.WebApi.Data.Models.Designs
{
    public class DesignViewModel
    {
    }
}
