/*
 * Internal row of public fields that pairs a player's id, name, store number and SubDivCode with
 * an attribute id, playlist id, location, priority and last-modified time.
 */
using System;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    internal class PlayerAttributeJoin
    {
        public Guid PlayerId;
        public string PlayerName;
        public int? StoreNumber;
        public string SubDivCode;
        public Guid AttributeId;
        public Guid PlaylistId;
        public string Location;
        public int Priority;
        public DateTime LastModified;
    }
}
