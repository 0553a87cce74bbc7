/*
 * Groups one reel playlist view model with a list of design view models and an optional player id;
 * Designs starts null.
 */
using System;
using System.Collections.Generic;
using TelleRo.Cms.Dto.Rest.Reels;
using TelleRo.WebApi.Data.Models.Designs;

namespace TelleRo.WebApi.Data.Models.Tracks
{
  public class TracksViewModel
  {
    public ReelPlaylistViewModel Bundle
    {
      get;
      set;
    }

    public List<DesignViewModel> Designs
    {
      get;
      set;
    }

    public Guid? PlayerId
    {
      get;
      set;
    }
  }
}
