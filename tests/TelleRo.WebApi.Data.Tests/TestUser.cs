using System;
using System.Collections.Generic;
using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.Auth.Security;
using TelleRo.WebApi.Data.Repositories.Impl;

namespace TelleRo.WebApi.Data.Tests
{
    /// <summary>
    /// The signed-in user as the web app hands it in, and the repository built as a caller builds it.
    /// </summary>
    internal class TestUser : IUser, IUserInfo, ISecuritySubject, ITenant
    {
        public Guid UserId { get; set; } = Guid.NewGuid();
        /// <summary>
        /// Id mirrors UserId.
        /// </summary>
        public Guid Id => UserId;
        public Guid ClientId { get; set; }
        public bool IsAdmin { get; set; }
        public Guid LocationId { get; set; }
        public Guid PointId { get; set; }
        /// <summary>
        /// The user acts as its own tenant, so ClientId is also the tenant's.
        /// </summary>
        public ITenant Tenant => this;
        public int AccessLevel { get; set; }
        public string Role { get; set; }
        public IDictionary<Guid, int> Permissions => null;
        /// <summary>
        /// The role check is an exact string match.
        /// </summary>
        public bool IsInRole(string role) => role == Role;

        /// <summary>
        /// Builds the players repository with all its dependencies on the same unit of work.
        /// </summary>
        public static PlayersRepository Repo(UnitOfWork uow)
        {
            return new PlayersRepository(uow, new PointTreeRepository(uow), new UserRepository(uow), new UpdatesRepository(uow));
        }
    }
}
