/*
 * Three nullable override values for a playlist copy, so any subset may be set.
 */
using System;

namespace TelleRo.WebApi.Data.Contracts.Repositories
{
    public class PlaylistCopyOverrideSettings
    {
        public Guid? ClientId { get; set; }

        public bool? Public { get; set; }

        public Guid? CopyrightTypeId { get; set; }
    }
}
