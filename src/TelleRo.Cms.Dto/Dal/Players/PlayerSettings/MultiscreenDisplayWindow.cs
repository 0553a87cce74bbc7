/*
 * One display's size, its Left and Top offset in the layout, and whether it is primary.
 */
namespace TelleRo.Cms.Dto.Dal.Players.PlayerSettings
{
    public class MultiscreenDisplayWindow
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public bool IsPrimary { get; set; }
    }
}
