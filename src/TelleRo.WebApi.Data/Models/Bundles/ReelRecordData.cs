using TelleRo.Cms.EF.Entities;

namespace TelleRo.WebApi.Data.Models.Bundles
{
  /// <summary>
  /// Adds display and archive fields to a reel. The schedule fields stay in the IReel wrapped by
  /// the base class.
  /// </summary>
  public class ReelRecordData : ReelRecordDecorator
  {
    public ReelRecordData(IReel reel) : base(reel)
    {
    }

    public ReelRecordData(reel reel) : base(reel)
    {
    }

    /// <summary>
    /// Wraps a new, empty ReelPlaylistSchedule, so the schedule fields can be set at once.
    /// </summary>
    public ReelRecordData()
    {
    }

    /// <summary>
    /// Gets or sets the archived.
    /// </summary>
    /// <value>The archived.</value>
    public bool Archived
    {
      get;
      set;
    }

    /// <summary>
    /// A long count of milliseconds. For example, 90 seconds is 90000.
    /// </summary>
    public long DurationMs
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the name of the track.
    /// </summary>
    /// <value>The name of the track.</value>
    public string TrackName
    {
      get;
      set;
    }

    public string URN
    {
      get;
      set;
    }
  }
}
