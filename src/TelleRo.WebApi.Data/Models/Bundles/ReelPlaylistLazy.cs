/*
 * Playlist record whose reels and tags are exposed as enumerable sequences.
 */
using System.Collections.Generic;
using System.Linq;
using TelleRo.Cms.EF.Entities;

namespace TelleRo.WebApi.Data.Models.Bundles
{
  public class ReelPlaylistLazy : ReelPlaylist
  {
    public ReelPlaylistLazy()
    {
      // Starts both as empty sequences, so enumerating them on a new instance yields nothing
      // instead of throwing.
      Reels = Enumerable.Empty<ReelPlaylistSchedule>();
      Tags = Enumerable.Empty<TagEntity>();
    }

    public IEnumerable<ReelPlaylistSchedule> Reels
    {
      get;
      set;
    }

    public IEnumerable<TagEntity> Tags
    {
      get;
      set;
    }
  }
}
