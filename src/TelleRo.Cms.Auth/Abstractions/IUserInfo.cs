using System;

namespace TelleRo.Cms.Auth.Abstractions
{
    /// <summary>
    /// What a repository reads of a signed-in user's account.
    /// </summary>
    public interface IUserInfo
    {
        int AccessLevel { get; }

        Guid ClientId { get; }
    }
}
