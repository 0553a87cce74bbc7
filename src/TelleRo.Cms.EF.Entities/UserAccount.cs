/*
 * User account belonging to a client, with login, password, access level, display name and email.
 * It also has optional home group and advert folder ids, and a navigation to the client.
 */
using System;

namespace TelleRo.Cms.EF.Entities
{
    public class UserAccount
    {
        public Guid Id { get; set; }

        public Guid ClientId { get; set; }

        public Guid? HomeGroupId { get; set; }

        public int? AdvertHomeFolderId { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public int AccessLevel { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }

        public virtual Client Client { get; set; }
    }
}
