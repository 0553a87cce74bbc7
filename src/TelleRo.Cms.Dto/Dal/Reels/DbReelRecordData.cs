/*
 * Reel row plus Name and URN, also readable through IDbReelRecordData. The copying constructor
 * takes each DbReel property one by one, so a property added to DbReel must be added there too, or
 * it stays default.
 */
namespace TelleRo.Cms.Dto.Dal.Reels
{
    public class DbReelRecordData : DbReel, IDbReelRecordData
    {
        public DbReelRecordData()
        {
        }

        public DbReelRecordData(DbReel reel)
        {
            Id = reel.Id;
            BundleId = reel.BundleId;
            PlayerId = reel.PlayerId;
            Start = reel.Start;
            End = reel.End;
            StartTimeS = reel.StartTimeS;
            EndTimeS = reel.EndTimeS;
            Min5Mask = reel.Min5Mask;
            PlayOrder = reel.PlayOrder;
            WeekDays = reel.WeekDays;
        }

        public string Name { get; set; }

        public string URN { get; set; }
    }
}
