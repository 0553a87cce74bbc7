/*
 * Read-only view of a reel's schedule fields, without PlayerId, Name or URN; DbReelRecordData
 * implements it.
 */
using System;

namespace TelleRo.Cms.Dto.Dal.Reels
{
    public interface IDbReelRecordData
    {
        Guid Id { get; }

        Guid BundleId { get; }

        long Start { get; }

        long End { get; }

        int StartTimeS { get; }

        int EndTimeS { get; }

        int Min5Mask { get; }

        int PlayOrder { get; }

        int WeekDays { get; }
    }
}
