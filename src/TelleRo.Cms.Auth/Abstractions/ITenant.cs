/*
 * Tenant of a signed-in user, identified only by its PointId Guid.
 */
using System;

namespace TelleRo.Cms.Auth.Abstractions
{
    public interface ITenant
    {
        Guid PointId { get; }
    }
}
