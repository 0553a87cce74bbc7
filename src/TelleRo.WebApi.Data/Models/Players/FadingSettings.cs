using Newtonsoft.Json;

namespace TelleRo.WebApi.Data.Models.Players
{

  /// <summary>
  /// Fading settings.
  /// </summary>
  [JsonObject(MemberSerialization.OptOut)]
  public class FadingSettings
  {
    /// <summary>
    /// Background fade in
    /// </summary>
    public int BgFadeIn { get; set; }

    /// <summary>
    /// Fade cross time
    /// </summary>
    public int FadeCross { get; set; }
  }
}
