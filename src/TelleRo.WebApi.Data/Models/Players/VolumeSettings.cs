using Newtonsoft.Json;

namespace TelleRo.WebApi.Data.Models.Players
{
  /// <summary>
  /// Volume settings.
  /// </summary>
  [JsonObject(MemberSerialization.OptOut)]
  public class VolumeSettings
  {
    /// <summary>
    /// Gets or sets the audio volume.
    /// </summary>
    /// <value>The audio volume.</value>
    public int AudioVolume
    {
      // Three separate levels with no range applied. When a JSON member is missing, Json.NET
      // leaves that level at zero.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the reels volume.
    /// </summary>
    /// <value>The reels volume.</value>
    public int ReelsVolume
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the video volume.
    /// </summary>
    /// <value>The video volume.</value>
    public int VideoVolume
    {
      get;
      set;
    }
  }
}
