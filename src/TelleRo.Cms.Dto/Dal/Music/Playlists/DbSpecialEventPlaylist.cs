/*
 * Special-event playlist with id, name, text duration, shuffle flag, numeric type, version, a text
 * PlaylistIds and its content items.
 */
using System;

namespace TelleRo.Cms.Dto.Dal.Music.Playlists
{
    public class DbSpecialEventPlaylist
    {
        public DbSpecialEventPlaylist()
        {
        }

        /// <summary>
        /// Takes duration before name. Shuffle stays false and PlaylistIds and PlaylistContent stay
        /// null, while the empty constructor leaves every member at its default.
        /// </summary>
        public DbSpecialEventPlaylist(Guid id, string duration, string name, int typeId, int version)
        {
            Id = id;
            Duration = duration;
            Name = name;
            TypeId = typeId;
            Version = version;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Duration { get; set; }

        public bool Shuffle { get; set; }

        public int TypeId { get; set; }

        public int Version { get; set; }

        public string PlaylistIds { get; set; }

        public PlaylistContent[] PlaylistContent { get; set; }
    }
}
