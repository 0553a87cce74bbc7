using System;
using TelleRo.Cms.Dto.Rest.Players;
using TelleRo.WebApi.Data.Repositories;

namespace TelleRo.WebApi.Data.Models.Players
{
  /// <summary>
  /// Only the nullable members (ClientId, LastSeen, Registered, TreePointId) can be unset.
  /// LicenseId, Height, Width, ReportDisabled and Status fall back to their type defaults.
  /// </summary>
  public class Player : ModelBase
  {

    /// <summary>
    /// Gets or sets the API version.
    /// </summary>
    public string APIVersion
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the client id.
    /// </summary>
    /// <value>The client id.</value>
    public Guid? ClientId
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the copyright.
    /// </summary>
    /// <value>The copyright.</value>
    public Copyright Copyright
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the hardware ID.
    /// </summary>
    /// <value>The hardware ID.</value>
    public string HardwareID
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
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the last seen.
    /// </summary>
    /// <value>The last seen.</value>
    public DateTime? LastSeen
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the license id.
    /// </summary>
    /// <value>The license id.</value>
    public Guid LicenseId
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the MAC.
    /// </summary>
    /// <value>The MAC.</value>
    public string MAC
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
    /// Gets or sets the player address.
    /// </summary>
    /// <value>The player address.</value>
    public PlayerAddress PlayerAddress
    {
      // Not created by this class, so it is null until assigned. PlayerAddress itself does create
      // its PlayerInformation.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the registered.
    /// </summary>
    /// <value>The registered.</value>
    public DateTime? Registered
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the report disabled.
    /// </summary>
    /// <value>The report disabled.</value>
    public bool ReportDisabled
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the status.
    /// </summary>
    /// <value>The status.</value>
    public PlayerStatuses Status
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the tree point id.
    /// </summary>
    /// <value>The tree point id.</value>
    public Guid? TreePointId
    {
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
