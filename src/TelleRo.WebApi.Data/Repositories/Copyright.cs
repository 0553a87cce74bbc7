using System;

namespace TelleRo.WebApi.Data.Repositories
{

  /// <summary>Copyright class.</summary>
  public class Copyright
  {
    /// <summary>Gets or sets the id.</summary>
    /// <value>The id.</value>
    public Guid Id { get; set; }

    /// <summary>Gets or sets the title.</summary>
    /// <value>The title.</value>
    public string Title { get; set; }
  }
}
