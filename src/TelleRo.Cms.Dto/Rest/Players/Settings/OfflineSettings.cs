/*
 * Player offline option: a single flag that defaults to false.
 */
namespace TelleRo.Cms.Dto.Rest.Players.Settings
{
    public class OfflineSettings
    {
        public bool Enabled { get; set; }
    }
}
