/*
 * Row linking a playlist id to a mood id.
 */
using System;

namespace TelleRo.Cms.EF.Entities
{
    public class PlaylistCategoriesMoodPlaylistMap
    {
        public Guid PlaylistId { get; set; }

        public int MoodId { get; set; }
    }
}
