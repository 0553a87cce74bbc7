/*
 * Reports a player's current work task count as one integer.
 */
namespace TelleRo.WebApi.Data.Models.Players
{
    public class PlayerStatusInfoModel
    {
        public int CurrentWorkTasksCount { get; set; }
    }
}
