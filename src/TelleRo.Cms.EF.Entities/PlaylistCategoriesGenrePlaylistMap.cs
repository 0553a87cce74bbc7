/*
 * Row linking a playlist id to a genre id.
 */
using System;

namespace TelleRo.Cms.EF.Entities
{
    public class PlaylistCategoriesGenrePlaylistMap
    {
        public Guid PlaylistId { get; set; }

        public int GenreId { get; set; }
    }
}
