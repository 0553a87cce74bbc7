/*
 * Carries a playlist's id, name, duration as a TimeSpan, shuffle flag, last update time and
 * content type.
 */
using System;

namespace TelleRo.Dto.Dal.Music
{
    public class DbPlaylistDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public TimeSpan Duration { get; set; }

        public bool Shuffle { get; set; }

        public DateTime Updated { get; set; }

        public string ContentType { get; set; }
    }
}
