/*
 * Places each reel playlist in one folder; the playlist id is the key.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TelleRo.Cms.EF.Entities
{
    public class ReelPlaylistFolderMap
    {
        [Key]
        public Guid ReelPlaylistId { get; set; }

        public int FolderId { get; set; }
    }
}
