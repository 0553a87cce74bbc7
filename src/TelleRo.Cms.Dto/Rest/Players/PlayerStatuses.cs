/*
 * Player status enum; it declares no named values.
 */
namespace TelleRo.Cms.Dto.Rest.Players
{
    public enum PlayerStatuses
    {
    }
}
