/*
 * Flat reel playlist record holding identity, owner, design, naming and playback flags, with no
 * collections. ReelPlaylistLazy and ReelPlaylistMaterialized extend it with its reel schedules and
 * tags, as sequences or as arrays.
 */
using System;
using TelleRo.Cms.EF.Entities;
using TelleRo.WebApi.Data.Models.Designs;

namespace TelleRo.WebApi.Data.Models.Bundles
{
  public class ReelPlaylist
  {
    public DateTime Added
    {
      get; set;
    }

    public Guid BundleId
    {
      get; set;
    }

    public string CheckSum
    {
      get; set;
    }

    public Guid ClientId
    {
      get; set;
    }

    public Guid DesignId
    {
      get; set;
    }

    /// <summary>
    /// Nullable, so an unset duration can be told apart from zero.
    /// </summary>
    public int? Duration
    {
      get; set;
    }

    public bool IsArchived
    {
      get; set;
    }

    public bool IsReel
    {
      get; set;
    }

    public string Name
    {
      get; set;
    }

    public bool Shuffle
    {
      get; set;
    }

    public string TrackName
    {
      get; set;
    }

    public string Urn
    {
      get; set;
    }

    public bool Video
    {
      get; set;
    }
  }
}
