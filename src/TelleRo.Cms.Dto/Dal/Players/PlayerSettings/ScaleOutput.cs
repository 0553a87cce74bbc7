/*
 * Whether player output is scaled; None is the default value 0.
 */
namespace TelleRo.Cms.Dto.Dal.Players.PlayerSettings
{
    public enum ScaleOutput
    {
        None,
        Scale
    }
}
