using Newtonsoft.Json;

namespace TelleRo.WebApi.Data.Models.Players
{
  /// <summary>
  /// Video settings.
  /// </summary>
  [JsonObject(MemberSerialization.OptOut)]
  public class VideoSettings
  {
    /// <summary>
    /// Gets or sets a value indicating whether <see cref="VideoSettings" /> disable screen on empty playlist.
    /// </summary>
    /// <value><c>true</c> if disable screen on empty playlist; otherwise, <c>false</c>.</value>
    public bool DisableScreenOnEmptyPlaylist
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the height.
    /// </summary>
    /// <value>The height.</value>
    public int Height
    {
      // Width and Height here are separate from Player.Width and Player.Height. Nothing keeps them
      // in step.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the screen orientation.
    /// </summary>
    /// <value>The screen orientation.</value>
    public long ScreenOrientation
    {
      // A long value passed through as given. Nothing here checks its range.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the width.
    /// </summary>
    /// <value>The width.</value>
    public int Width
    {
      get;
      set;
    }
  }
}
