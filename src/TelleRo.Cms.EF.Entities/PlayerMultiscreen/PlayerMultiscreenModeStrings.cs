/*
 * Constant None, copied into callers when they compile.
 */
namespace TelleRo.Cms.EF.Entities.PlayerMultiscreen
{
    public static class PlayerMultiscreenModeStrings
    {
        public const string None = "None";
    }
}
