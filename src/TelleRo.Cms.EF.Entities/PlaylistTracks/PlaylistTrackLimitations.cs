/*
 * Per-track date window from DateFrom to DateTo, with at most one row per track.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities.PlaylistTracks
{
    public class PlaylistTrackLimitations
    {
        [Key]
        public Guid TrackId { get; set; }

        public DateTime DateFrom { get; set; }

        public DateTime DateTo { get; set; }
    }
}
