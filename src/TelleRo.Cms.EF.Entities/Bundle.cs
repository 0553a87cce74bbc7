/*
 * Maps to the Bundles table and describes a named bundle owned by a client. It holds reel, video,
 * shuffle, sharing, public and archive flags, added and updated times, and optional links to a
 * base playlist, a player and a playlist. It also carries three collections of category rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    [Table("Bundles")]
    public class Bundle
    {
        [Key]
        public Guid BundleID { get; set; }

        public string Name { get; set; }

        public Guid ClientId { get; set; }

        public bool IsReel { get; set; }

        public Guid? BasePlaylistID { get; set; }

        public Guid UserId { get; set; }

        public int DurationMs { get; set; }

        public bool Shuffle { get; set; }

        public DateTime Updated { get; set; }

        public bool Video { get; set; }

        /// <summary>
        /// Nullable, so sharing has three states: true, false and unset.
        /// </summary>
        public bool? Shared { get; set; }

        public bool Archived { get; set; }

        public bool Public { get; set; }

        public DateTime Added { get; set; }

        public Guid? PlayerId { get; set; }

        public Guid? PlaylistID { get; set; }

        public Guid Copyright { get; set; }

        /// <summary>
        /// Each collection starts as an empty list, so categories can be added to a new Bundle
        /// without a null check.
        /// </summary>
        public ICollection<PlaylistCategoryGenre> PlaylistCategoriesGenres { get; set; } = new List<PlaylistCategoryGenre>();

        public ICollection<PlaylistCategoryMood> PlaylistCategoriesMoods { get; set; } = new List<PlaylistCategoryMood>();

        public ICollection<PlaylistCategoryBuisnessType> PlaylistCategoriesBuisnessTypes { get; set; } = new List<PlaylistCategoryBuisnessType>();
    }
}
