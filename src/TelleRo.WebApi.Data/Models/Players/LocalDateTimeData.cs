/*
 * Serialised local date-time and UTC offset in minutes; both fields start null.
 */
using System;
using Newtonsoft.Json;

namespace TelleRo.WebApi.Data.Models.Players
{
  [JsonObject(MemberSerialization.OptOut)]
  public class LocalDateTimeData
  {
    public DateTime? LocalDateTime = null;
    public int? UtcOffsetMinutes = null;
  }
}
