using System;
using System.Collections.Generic;

namespace TelleRo.Cms.Auth.Security
{
    /// <summary>
    /// A user whose permissions on security objects are being read or set.
    /// </summary>
    public interface ISecuritySubject
    {
        Guid Id { get; }

        IDictionary<Guid, int> Permissions { get; }
    }
}
