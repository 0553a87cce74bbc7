/*
 * Reads and writes user accounts and their clients through the EF context shared as the unit of
 * work. User listings are returned as IQueryable<UserInfo>, built by joining each account to its
 * home player folder and home advert folder, so filters that callers add still run in the
 * database. Writes map UserInfo or UserAccount objects onto tracked entities and commit with
 * SaveChangesAsync, which also saves any other pending changes in the shared context. Login checks
 * match in the database first and then compare again in memory.
 */
using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.EF.Entities;
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public class UserRepository : IUserRepository
    {
        private readonly AppContext _context;
        /// <summary>
        /// A direct cast, so a unit of work of any other type throws InvalidCastException.
        /// </summary>
        public UserRepository(IUnitOfWork unitOfWork) 
            => _context = (AppContext)unitOfWork;

        public async Task<Guid> AddUserAsync(Guid clientId, UserInfo userData)
        {
            // The Id is generated here rather than by the database, so it is known and can be
            // returned after the save. A null Email is stored as an empty string.
            var newUser = new UserAccount
            {
                ClientId = clientId,
                HomeGroupId = userData.HomePlayerFolderId,
                AdvertHomeFolderId = userData.HomeAdvertFolderId,
                Id = Guid.NewGuid(),
                Login = userData.Login,
                Password = userData.Password,
                AccessLevel = userData.AccessLevel,
                DisplayName = userData.DisplayName,
                Email = userData.Email ?? string.Empty
            };
            _context.UserAccounts.Add(newUser);
            await _context.SaveChangesAsync();
            return newUser.Id;
        }

        /// <summary>
        /// The comparison is translated to SQL, so its case sensitivity follows the database
        /// collation.
        /// </summary>
        public Task<bool> CheckLoginExistsAsync(string userName)
            => _context.UserAccounts.AnyAsync(x => x.Login == userName);

        public Task DeleteUserAsync(UserAccount existingUserData)
        {
            _context.UserAccounts.Remove(existingUserData);
            return _context.SaveChangesAsync();
        }

        public Task EnableUserAsync(Guid clientID)
        {
            // Clears the Disabled flag on the client with this id. Single throws when no client,
            // or more than one client, matches.
            var client = _context.Clients.Single(x => x.ClientId == clientID);
            client.Disabled = false;
            return _context.SaveChangesAsync();
        }

        public IQueryable<UserInfo> Get(Guid? homeGroupId)
        {
            // A null homeGroupId selects every account. Nothing runs until the caller enumerates
            // the query.
            var accounts = (homeGroupId.HasValue)
                ? _context.UserAccounts.Where(userAccount => userAccount.HomeGroupId == homeGroupId)
                : _context.UserAccounts.Select(userAccount => userAccount); 
            // These are inner joins, so any account whose HomeGroupId has no pointstrees row, or
            // whose AdvertHomeFolderId has no ReelPlaylistFolders row, is left out of the result.
            var accountsWithHomeFolder = accounts.Join(_context.pointstrees, a => a.HomeGroupId, pt => pt.PointsTreeID, (ua, pt) => new {ua, pt});
            return accountsWithHomeFolder.Join(_context.ReelPlaylistFolders, h => h.ua.AdvertHomeFolderId, af => af.Id,
                (h, af) => new UserInfo
                {
                    Id = h.ua.Id,
                    HomePlayerFolderId = h.ua.HomeGroupId,
                    HomeAdvertFolderId = h.ua.AdvertHomeFolderId,
                    HomeAdvertFolderName = af.Name,
                    HomePlayerFolderName = h.pt.Name,
                    AccessLevel = h.ua.AccessLevel,
                    ClientId = h.ua.ClientId,
                    DisplayName = h.ua.DisplayName,
                    Email = h.ua.Email, 
                    Login = h.ua.Login
                });
        }

        public IQueryable<UserInfo> GetByClientId(Guid clientId)
            => Get(null).Where(x => x.ClientId == clientId);

        public async Task<Guid[]> GetAvalibleCopyrighGroupsAsync(Guid clientId)
        {
            // Returns an empty array when the client has no AllowedCopyright rows.
            return await _context.AllowedCopyright
                .Where(x => x.ClientId == clientId)
                .Select(x => x.CopyrighGroupID)
                .ToArrayAsync();
        }

        public Task<Client> GetClientAsync(Guid clientId)
            => _context.Clients.FirstAsync(x => x.ClientId == clientId);

        public Task<UserAccount> GetUserByIdAsync(Guid userId)
            => _context.UserAccounts.SingleOrDefaultAsync(x => x.Id == userId);

        public async Task<UserAccount> GetUserByLoginAndPasswordAsync(string userName, string password)
        {
            var account = await _context.UserAccounts.SingleOrDefaultAsync(x => x.Login == userName && x.Password == password);

            // The database match may ignore case, depending on collation, so the result is checked
            // again with case-sensitive InvariantCulture comparison. For example, a stored login
            // of Admin and an input of admin can match in SQL but fail here, which returns null.
            // An empty stored login or password is also rejected.
            return (account != null
                && !string.IsNullOrEmpty(account.Login) 
                && !string.IsNullOrEmpty(account.Password) 
                && account.Login.Equals(userName, StringComparison.InvariantCulture) 
                && account.Password.Equals(password, StringComparison.InvariantCulture)
                    ? account
                    : null);
        }

        public async Task UpdateUserAsync(UserInfo userData)
        {
            var existingUser = await _context.UserAccounts.FirstOrDefaultAsync(ua => ua.Id == userData.Id);
            // When no account has this Id, nothing changes and nothing is saved.
            if (existingUser != null)
            {
                existingUser.HomeGroupId = userData.HomePlayerFolderId;
                existingUser.AdvertHomeFolderId = userData.HomeAdvertFolderId;
                existingUser.ClientId = userData.ClientId;
                // A null or empty Login, Password, DisplayName or Email keeps the stored value.
                // Folder ids, ClientId and AccessLevel are always overwritten from userData.
                existingUser.Login = string.IsNullOrEmpty(userData.Login) ? existingUser.Login : userData.Login;
                existingUser.Password = string.IsNullOrEmpty(userData.Password) ? existingUser.Password : userData.Password;
                existingUser.HomeGroupId = userData.HomePlayerFolderId;
                existingUser.AccessLevel = userData.AccessLevel;
                if (!String.IsNullOrEmpty(userData.DisplayName))
                {
                    existingUser.DisplayName = userData.DisplayName;
                }
                if (!String.IsNullOrEmpty(userData.Email))
                {
                    existingUser.Email = userData.Email;
                }
                await _context.SaveChangesAsync();
            }
        }

        public Task UserAddAsync(UserAccount account)
        {
            _context.UserAccounts.Add(account);
            // Add marks account.Client as new, so the account row and the client row are both
            // inserted by the single save.
            _context.Clients.Add(account.Client);
            return _context.SaveChangesAsync();
        }

    }
}
