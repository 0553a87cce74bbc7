/*
 * Reel schedule on one player: bundle, long Start and End, a StartTimeS–EndTimeS window and play
 * order. Min5Mask and WeekDays are int masks, the types ToMin5Mask and ToDaysOfWeekMask return.
 */
using System;

namespace TelleRo.Cms.Dto.Dal.Reels
{
    public class DbReel
    {
        public Guid Id { get; set; }

        public Guid BundleId { get; set; }

        public Guid PlayerId { get; set; }

        public long Start { get; set; }

        public long End { get; set; }

        public int StartTimeS { get; set; }

        public int EndTimeS { get; set; }

        public int Min5Mask { get; set; }

        public int PlayOrder { get; set; }

        public int WeekDays { get; set; }
    }
}
