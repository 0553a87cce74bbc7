/*
 * Advert with names, added and updated times, duration, archive and video flags, URN and checksum.
 * It carries its schedules as DbMixedAdvertSchedule entries and its tags as DbTag entries.
 */
using System;
using TelleRo.Cms.Dto.Dal.Tags;

namespace TelleRo.Cms.Dto.Dal.Adverts
{
    public class DbAdvert
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string TrackName { get; set; }

        public string PlaylistName { get; set; }

        public DateTime Added { get; set; }

        public DateTime Updated { get; set; }

        public TimeSpan Duration { get; set; }

        public bool IsArchived { get; set; }

        public string Urn { get; set; }

        public bool Video { get; set; }

        public string Checksum { get; set; }

        public DbMixedAdvertSchedule[] Schedules { get; set; }

        public DbTag[] Tags { get; set; }
    }
}
