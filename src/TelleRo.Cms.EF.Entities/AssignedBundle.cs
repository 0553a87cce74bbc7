/*
 * Join row assigning a bundle to a playlist, keyed by the pair, with a navigation to the playlist.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    public class AssignedBundle
    {
        [Key, Column(Order = 0)]
        public Guid PlaylistID { get; set; }

        [Key, Column(Order = 1)]
        public Guid BundleID { get; set; }

        /// <summary>
        /// Naming the key with nameof keeps this link to PlaylistID valid if the property is
        /// renamed.
        /// </summary>
        [ForeignKey(nameof(PlaylistID))]
        public virtual Playlist Playlist { get; set; }
    }
}
