/*
 * Stores one URL per track, keyed by the track id.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities.PlaylistTracks
{
    public class PlaylistTrackUrlEntity
    {
        [Key]
        public Guid TrackId { get; set; }

        public string Url { get; set; }
    }
}
