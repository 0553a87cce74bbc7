/*
 * Pairs a secured object's Guid with a nullable int permission value.
 */
using System;

namespace TelleRo.Cms.Auth.Security
{
    public class SecurityPermission
    {
        public Guid SecureObjectId { get; set; }

        public int? Permission { get; set; }
    }
}
