/*
 * Playlist entity keyed by PlaylistID, holding its player ID, name, colour and an optional
 * last-modified time.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class playerplaylist
    {
        [Key]
        public Guid PlaylistID { get; set; }

        public Guid PlayerId { get; set; }

        public string Name { get; set; }

        public string Color { get; set; }

        public DateTime? LastModifiedDate { get; set; }

        public bool LoadFromReserv { get; set; }
    }
}
