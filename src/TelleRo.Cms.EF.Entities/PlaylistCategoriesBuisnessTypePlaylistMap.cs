/*
 * Row linking a playlist id to a business type id.
 */
using System;

namespace TelleRo.Cms.EF.Entities
{
    public class PlaylistCategoriesBuisnessTypePlaylistMap
    {
        public Guid PlaylistId { get; set; }

        public int BuisnessTypeId { get; set; }
    }
}
