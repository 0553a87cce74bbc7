/*
 * Join row in PlaylistTagMaps linking playlists to tags through a composite key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelleRo.Cms.EF.Entities
{
    [Table("PlaylistTagMaps")]
    public class PlaylistTagMap
    {
        [Key, Column(Order = 0)]
        public Guid PlaylistId { get; set; }

        /// <summary>
        /// Stops this numeric key part from being database-generated, so the tag id is stored as
        /// given.
        /// </summary>
        [Key, Column(Order = 1), DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long TagId { get; set; }
    }
}
