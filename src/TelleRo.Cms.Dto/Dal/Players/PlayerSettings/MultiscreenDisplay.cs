/*
 * Multiscreen layout size in width and height, with the display windows placed in it.
 */
namespace TelleRo.Cms.Dto.Dal.Players.PlayerSettings
{
    public class MultiscreenDisplay
    {
        public int LayoutWidth { get; set; }

        public int LayoutHeight { get; set; }

        public MultiscreenDisplayWindow[] Displays { get; set; }
    }
}
