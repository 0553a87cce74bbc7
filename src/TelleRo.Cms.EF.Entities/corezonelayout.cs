/*
 * Maps to CoreZoneLayout and stores the layout of one zone on a player. It holds Z, X and Y
 * values, size, volume, fade settings, stack size, a screen number, a start point, an HC string
 * and an optional A value.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    [Table("CoreZoneLayout")]
    public class corezonelayout
    {
        [Key]
        public Guid ZoneID { get; set; }

        public Guid PlayerID { get; set; }

        /// <summary>
        /// Z is stored as an integer next to the X and Y position values.
        /// </summary>
        public int Z { get; set; }

        public int DefaultDurationS { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int Volume { get; set; }

        public int BgFadeIn { get; set; }

        public int BgFadeOut { get; set; }

        public int FadeCross { get; set; }

        public int FadeIn { get; set; }

        public int FadeOut { get; set; }

        public int StackWidth { get; set; }

        public int StackHeight { get; set; }

        public int Screen { get; set; }

        public int StartX { get; set; }

        public int StartY { get; set; }

        public string HC { get; set; }

        /// <summary>
        /// A nullable int, unlike the other integers in this layout, so it may be unset.
        /// </summary>
        public int? A { get; set; }
    }
}
