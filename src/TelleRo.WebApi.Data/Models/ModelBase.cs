/*
 * Declares a base class for models that has no members of its own.
 */
namespace TelleRo.WebApi.Data.Models
{
    public class ModelBase
    {
    }
}
