/*
 * Playlist record with reels and tags as arrays; neither is initialised, so both start null.
 */
using TelleRo.Cms.EF.Entities;

namespace TelleRo.WebApi.Data.Models.Bundles
{
  public class ReelPlaylistMaterialized : ReelPlaylist
  {
    public ReelPlaylistSchedule[] Reels
    {
      get;
      set;
    }

    public TagEntity[] Tags
    {
      get;
      set;
    }
  }
}
