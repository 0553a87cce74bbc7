using System;

namespace TelleRo.WebApi.Data.Models.Players
{
  public class PlayerAddress
  {
    /// <summary>
    /// Creates PlayerInformation up front, so callers can set its fields without a null check. The
    /// setter can still replace it with null.
    /// </summary>
    public PlayerAddress()
    {
      PlayerInformation = new PlayerInformation();
    }

    /// <summary>
    /// Gets or sets the address.
    /// </summary>
    /// <value>The address.</value>
    public string Address
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the contact email.
    /// </summary>
    /// <value>The contact email.</value>
    public string ContactEmail
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the name of the contact.
    /// </summary>
    /// <value>The name of the contact.</value>
    public string ContactName
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the contact phone.
    /// </summary>
    /// <value>The contact phone.</value>
    public string ContactPhone
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the latitude.
    /// </summary>
    /// <value>The latitude.</value>
    public Double? Latitude
    {
      // Latitude and Longitude are nullable, so an unknown position is not confused with 0,0.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the longitude.
    /// </summary>
    /// <value>The longitude.</value>
    public Double? Longitude
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the parent node id.
    /// </summary>
    /// <value>The parent node id.</value>
    public Guid ParentNodeId
    {
      // Not nullable, so an address always has a ParentNodeId value, even when it was never set.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the name of the place.
    /// </summary>
    /// <value>The name of the place.</value>
    public string PlaceName
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the player information.
    /// </summary>
    /// <value>The player information.</value>
    public PlayerInformation PlayerInformation
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the room.
    /// </summary>
    /// <value>The room.</value>
    public string Room
    {
      get;
      set;
    }
  }
}
