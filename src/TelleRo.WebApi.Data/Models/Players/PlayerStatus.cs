using System;

namespace TelleRo.WebApi.Data.Models.Players
{
  public class PlayerStatus
  {
    /// <summary>
    /// Gets or sets the download processed.
    /// </summary>
    /// <value>The download processed.</value>
    public int DownloadProcessed
    {
      // The counters are plain ints. A progress fraction needs a check that DownloadTotal is not
      // zero. For example, 30 of 120 gives 25%.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the download status.
    /// </summary>
    /// <value>The download status.</value>
    public int DownloadStatus
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the download total.
    /// </summary>
    /// <value>The download total.</value>
    public int DownloadTotal
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the player id.
    /// </summary>
    /// <value>The player id.</value>
    public Guid PlayerId
    {
      get;
      set;
    }
  }
}
