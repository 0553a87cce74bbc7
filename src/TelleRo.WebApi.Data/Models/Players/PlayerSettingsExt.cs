using Newtonsoft.Json;

namespace TelleRo.WebApi.Data.Models.Players
{

  /// <summary>
  /// With OptOut every public member is serialized, inherited ones included. Any member that is
  /// null is written as null.
  /// </summary>
  [JsonObject(MemberSerialization.OptOut)]
  public class PlayerSettingsExt : PlayerSettings
  {
    /// <summary>
    /// Gets or sets the download status.
    /// </summary>
    /// <value>The download status.</value>
    public PlayerStatus DownloadStatus
    {
      get;
      set;
    }
    /// <summary>
    /// Gets or sets the local date time data.
    /// </summary>
    /// <value>The local date time data.</value>
    public LocalDateTimeData LocalDateTimeData
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the player.
    /// </summary>
    /// <value>The player.</value>
    public Player Player
    {
      // Null until assigned. When it is set, the full Player is serialized inside the settings
      // payload.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the report settings.
    /// </summary>
    /// <value>The report settings.</value>
    public PlayerReportSettings ReportSettings
    {
      get;
      set;
    }
  }
}
