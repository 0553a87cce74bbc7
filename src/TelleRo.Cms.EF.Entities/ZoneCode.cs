/*
 * Zone codes whose values jump from 1 to 100; the default is Player.
 */
namespace TelleRo.Cms.EF.Entities
{
    public enum ZoneCode
    {
        Player = 0,
        Background = 1,
        BackgroundVideo = 100,
        PlayerAndVideo = 101
    }
}
