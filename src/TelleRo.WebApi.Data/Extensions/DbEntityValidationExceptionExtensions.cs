/*
 * Flattens an EF validation exception into one readable string.
 */
using System.Data.Entity.Validation;
using System.Linq;

namespace TelleRo.WebApi.Data.Extensions
{
    public static class DbEntityValidationExceptionExtensions
    {
        /// <summary>
        /// Joins every error as Type.Property: message with "; ", e.g. "player.Name: ...;
        /// player.MAC: ..."; an exception with no errors gives an empty string.
        /// </summary>
        public static string DbEntityValidationExceptionToString(this DbEntityValidationException exception)
        {
            return string.Join("; ", exception.EntityValidationErrors.SelectMany(e => e.ValidationErrors
                .Select(v => e.Entry.Entity.GetType().Name + "." + v.PropertyName + ": " + v.ErrorMessage)));
        }
    }
}
