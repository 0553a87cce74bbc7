using System;
using Newtonsoft.Json;

namespace TelleRo.WebApi.Data.Models.Players
{
  /// <summary>
  /// License settings.
  /// </summary>
  [JsonObject(MemberSerialization.OptOut)]
  public class LicenseSettings
  {

    /// <summary>
    /// Gets or sets a value indicating whether this license is activated.
    /// </summary>
    /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
    public bool Active { get; set; }

    /// <summary>
    /// Gets or sets the create.
    /// </summary>
    /// <value>The create.</value>
    public DateTime? Create { get; set; }


    /// <summary>
    /// Gets or sets the email.
    /// </summary>
    /// <value>The email.</value>
    public string Email { get; set; }

    /// <summary>
    /// Gets or sets the expired.
    /// </summary>
    /// <value>The expired.</value>
    public DateTime? Expired { get; set; }

    /// <summary>
    /// Gets or sets the GUID key.
    /// </summary>
    /// <value>The key.</value>
    public Guid Key { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the pin code.
    /// </summary>
    /// <value>The pin code.</value>
    public int PinCode { get; set; }
  }
}
