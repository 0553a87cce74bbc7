/*
 * Holds a Bundle entity and a coreplaylog entity side by side in one object.
 */
using TelleRo.Cms.EF.Entities;

namespace TelleRo.WebApi.Data.Models.PlayLogs
{
    public class PlayLogJoin
    {
        public Bundle bundle { get; set; }

        public coreplaylog coreplaylog { get; set; }
    }
}
