using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelleRo.WebApi.Data.Models.Players
{
  /// <summary>
  /// Limits settings.
  /// </summary>
  [JsonObject(MemberSerialization.OptOut)]
  public class LimitsSettings
  {
    /// <summary>
    /// Gets or sets the day limit.
    /// </summary>
    /// <value>The day limit.</value>
    public long DayLimit { get; set; }

    /// <summary>
    /// Gets or sets the days of week.
    /// </summary>
    /// <value>The days of week.</value>
    public IEnumerable<DayOfWeek> DaysOfWeek { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="LimitsSettings"/> is enabled.
    /// </summary>
    /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
    public bool Enabled { get; set; }

    /// <summary>
    /// Gets or sets the month limit.
    /// </summary>
    /// <value>The month limit.</value>
    public long MonthLimit { get; set; }

    /// <summary>
    /// Gets or sets the time from.
    /// </summary>
    /// <value>The time from.</value>
    public TimeSpan TimeFrom { get; set; }

    /// <summary>
    /// Gets or sets the time to.
    /// </summary>
    /// <value>The time to.</value>
    public TimeSpan TimeTo { get; set; }

    /// <summary>
    /// Gets or sets the week limit.
    /// </summary>
    /// <value>The week limit.</value>
    public long WeekLimit { get; set; }
  }
}
