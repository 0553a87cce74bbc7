/*
 * User account data: id, client, optional home player and advert folders, access level, login,
 * password, display name and email. Through IUserInfo, code sees only AccessLevel and ClientId.
 */
using System;

namespace TelleRo.Cms.Auth.Abstractions
{
    public class UserInfo : IUserInfo
    {
        public Guid Id { get; set; }

        public Guid ClientId { get; set; }

        public Guid? HomePlayerFolderId { get; set; }

        public string HomePlayerFolderName { get; set; }

        public int? HomeAdvertFolderId { get; set; }

        public string HomeAdvertFolderName { get; set; }

        public int AccessLevel { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }
    }
}
