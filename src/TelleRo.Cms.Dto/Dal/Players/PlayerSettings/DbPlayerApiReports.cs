/*
 * Declares no members; DbPlayerSettings.ApiReports has this type.
 */
namespace TelleRo.Cms.Dto.Dal.Players.PlayerSettings
{
    public class DbPlayerApiReports
    {
    }
}
