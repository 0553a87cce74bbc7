/*
 * Direction for sorting table rows; Ascending is the default value 0.
 */
namespace TelleRo.Cms.Core.Table
{
    public enum SortOrder
    {
        Ascending,
        Descending
    }
}
