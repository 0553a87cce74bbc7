/*
 * Advert playlist entity keyed by ReelID, with owning client and user, a date range, an int
 * Active, nullable duration, reel and track names, URN and video flag.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class AdvertPlaylist
    {
        [Key]
        public Guid ReelID { get; set; }

        public Guid ClientId { get; set; }

        public Guid UserId { get; set; }

        public DateTime DateStart { get; set; }

        public DateTime DateEnd { get; set; }

        public int Active { get; set; }

        public long? duration { get; set; }

        public string reelName { get; set; }

        public string TrackName { get; set; }

        public string ReelURN { get; set; }

        public bool Video { get; set; }
    }
}
