using System;
using Newtonsoft.Json;

namespace TelleRo.WebApi.Data.Models.Players
{
  /// <summary>
  /// Player information.
  /// </summary>
  [JsonObject(MemberSerialization.OptOut)]
  public class PlayerInformation
  {
    /// <summary>
    /// Gets or sets the color.
    /// </summary>
    /// <value>The color.</value>
    public string Color
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the comment.
    /// </summary>
    /// <value>The comment.</value>
    public string Comment
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the last seen.
    /// </summary>
    /// <value>The last seen.</value>
    public DateTime LastSeen
    {
      // Unlike Player.LastSeen this is not nullable, so an unset value is DateTime.MinValue rather
      // than null.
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

    /// <summary>
    /// Gets or sets the name of the player.
    /// </summary>
    /// <value>The name of the player.</value>
    public string PlayerName
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the status.
    /// </summary>
    /// <value>The status.</value>
    public string Status
    {
      // Held as plain text here, while Player.Status uses a different type.
      get;
      set;
    }
  }
}
