using TelleRo.Cms.Dto.Rest.PlayerMultiscreen;
using TelleRo.Cms.Dto.Rest.Players.Settings;
using Newtonsoft.Json;

namespace TelleRo.WebApi.Data.Models.Players
{
  /// <summary>
  /// Player settings view model.
  /// </summary>
  [JsonObject(MemberSerialization.OptOut)]
  public class PlayerSettings
  {
    /// <summary>
    /// Gets or sets the fading.
    /// </summary>
    /// <value>The fading.</value>
    public FadingSettings Fading
    {
      // None of the sub-settings objects is created by this class. Each one is null until it is
      // assigned or deserialized.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the license.
    /// </summary>
    /// <value>The license.</value>
    public LicenseSettings License
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the limits.
    /// </summary>
    /// <value>The limits.</value>
    public LimitsSettings Limits
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the multiscreen settings.
    /// </summary>
    /// <value>The multiscreen settings.</value>
    public MultiscreenSettings MultiscreenSettings
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="PlayerSettings"/> not notify.
    /// </summary>
    /// <value><c>true</c> if not notify; otherwise, <c>false</c>.</value>
    public bool NotNotify
    {
      // The bool default is false, so this stays false unless set explicitly.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the offline playback settings.
    /// </summary>
    /// <value>The offline settings.</value>
    public OfflineSettings Offline
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether remote schedule control is allowed.
    /// </summary>
    public bool RemoteScheduleControlAllowed
    {
      // Defaults to false, so remote schedule control is off until it is enabled explicitly.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the video.
    /// </summary>
    /// <value>The video.</value>
    public VideoSettings Video
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the volume.
    /// </summary>
    /// <value>The volume.</value>
    public VolumeSettings Volume
    {
      get;
      set;
    }
  }
}
