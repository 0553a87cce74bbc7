/*
 * Play log row recording a player, a bundle and a URN, with an optional played time.
 */
using System;

namespace TelleRo.Cms.EF.Entities
{
    public class coreplaylog
    {
        public long Id { get; set; }

        public Guid PlayerID { get; set; }

        public Guid BundleID { get; set; }

        public string URN { get; set; }

        public long? Played { get; set; }
    }
}
