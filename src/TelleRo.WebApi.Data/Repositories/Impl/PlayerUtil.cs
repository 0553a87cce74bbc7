/*
 * Turns a player's last-seen time into a status, color and comment for display.
 */
using System;
using TelleRo.Cms.Dto.Dal.Players.PlayerSettings;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public static class PlayerUtil
    {
        public static DbPlayerInformation CalculatePlayerStatus(DateTime playerLastSeen)
        {

            var result = new DbPlayerInformation();
            // DateTime.Now is local time, so playerLastSeen must be local too. A future time gives
            // a negative span and stays normal.
            var sinceLastSeen = DateTime.Now - playerLastSeen;

            result.Status = "normal";
            result.Color = "green";
            result.Comment = $"плеер на связи";
            // The longer threshold is checked first. For example, 30 minutes gives TotalDays 0.02,
            // so the warning branch applies.
            if (sinceLastSeen.TotalDays > 1)
            {
                result.Status = "error";
                result.Comment = $"Время связи более дня";
                result.Color = "red";
            }
            else if (sinceLastSeen.TotalMinutes > 10)
            {
                result.Status = "warning";
                result.Comment = $"Время связи более 10 минут";
                result.Color = "orange";
            }

            return result;
        }
    }
}
