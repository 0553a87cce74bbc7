namespace TelleRo.Cms.Core.Models
{
    public static class higherleveldefaults
    {
        public const int HL_8_100 = 100;
    }
}
