using System;
using TelleRo.Cms.Auth.Abstractions;

namespace TelleRo.WebApi.Data.Tests
{
    /// <summary>
    /// The signed-in user that the web app hands in.
    /// </summary>
    public class TestUser : IUser
    {
        public Guid UserId { get; set; }

        public Guid ClientId { get; set; }

        public bool IsAdmin { get; set; }

        public Guid LocationId { get; set; }

        public ITenant Tenant { get; set; }

        public bool IsInRole(string role) => false;
    }
}
