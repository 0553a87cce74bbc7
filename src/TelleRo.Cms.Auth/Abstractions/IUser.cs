using System;

namespace TelleRo.Cms.Auth.Abstractions
{
    /// <summary>
    /// The signed-in user on whose behalf a repository reads.
    /// </summary>
    public interface IUser
    {
        Guid UserId { get; }

        Guid ClientId { get; }

        bool IsInRole(string role);

        bool IsAdmin { get; }

        Guid LocationId { get; }

        ITenant Tenant { get; }
    }
}
