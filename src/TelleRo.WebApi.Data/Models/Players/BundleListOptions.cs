/*
 * Not flags: Active | Archived gives 1, which is Archived, not ActiveAndArchived (2).
 */
namespace TelleRo.WebApi.Data.Models.Players
{
    public enum BundleListOptions
    {
        Active,
        Archived,
        ActiveAndArchived,
        /// <summary>
        /// Both aliases share value 2, so ToString on that value may return any of the three names.
        /// </summary>
        ArchivedAndActive = ActiveAndArchived,
        All = ActiveAndArchived
    }
}
