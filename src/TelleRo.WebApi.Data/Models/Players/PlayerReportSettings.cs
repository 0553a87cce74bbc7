namespace TelleRo.WebApi.Data.Models.Players
{
  public class PlayerReportSettings
  {
    /// <summary>
    /// Gets or sets the report email.
    /// </summary>
    /// <value>The report email.</value>
    public string ReportEmail
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the report player offline timeout minutes.
    /// </summary>
    /// <value>The report player offline timeout minutes.</value>
    public int ReportPlayerOfflineTimeoutMinutes
    {
      // A count of minutes. No range is applied here, so zero and negative values are kept as
      // given.
      get;
      set;
    }
  }
}
