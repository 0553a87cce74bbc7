/*
 * Holds the player repository's multiscreen and licence lookups. JoinMultiscreen finds or creates
 * a multiscreen settings row owned by the given client and points the player's map row at it. The
 * two "viewable" queries share one pattern: expand the user's tenant point into its subtree, keep
 * points whose type has ControlType "Customer", and project that customer's licences or licence
 * addresses. They return deferred IQueryables that run only when enumerated. LoadLicenseAsync
 * reads a single licence by its key into DbLicenseSettings.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using TelleRo.Cms.Auth.Abstractions;
using TelleRo.Cms.Core;
using TelleRo.Cms.Core.Extensions;
using TelleRo.Cms.Core.GenericTree;
using TelleRo.Cms.Core.Models;
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.EF.Entities.PlayerMultiscreen;
using TelleRo.Cms.Dto.Dal.Players.PlayerSettings;
using TelleRo.Cms.Dto.Filters;
using TelleRo.WebApi.Data.Models.Players;

namespace TelleRo.WebApi.Data.Repositories.Impl
{
    public partial class PlayersRepository : BaseRepository<player>, IPlayersRepository
    {
        public async Task JoinMultiscreen(Guid playerId, Guid clientId)
        {
            // Finds the settings that this player is mapped to and that the given client owns.
            // SingleOrDefaultAsync throws if more than one row matches.
            var settings = await _context.PlayerMultiscreenSettingsEntityPlayerEntityMap
                .Join(
                    _context.PlayerMultiscreenSettingsEntities, 
                    m => m.SettingsId, 
                    s => s.Id,
                    (m, s) => new
                    {
                        m,
                        s
                    })
                .Where(m =>
                    m.m.PlayerId == playerId &&
                    m.s.OwnedByClientId == clientId)
                .Select(s =>
                    s.s)
                .SingleOrDefaultAsync();

            // Fetches the player's map row whatever client owns the settings it points to, so an
            // existing membership can be moved rather than duplicated. This also throws if the
            // player has several map rows.
            var joinMap = await _context.PlayerMultiscreenSettingsEntityPlayerEntityMap
                .SingleOrDefaultAsync(x =>
                    x.PlayerId == playerId);

            // No settings owned by this client are linked to the player, so a fresh group is
            // started with no master address and mode None.
            if (settings == null)
            {
                settings = new PlayerMultiscreenSettingsEntity
                {
                    MasterPlayerIPAddressStr = string.Empty,
                    OwnedByClientId = clientId,
                    MultiscreenModeId = PlayerMultiscreenModeStrings.None,
                };
                _context.PlayerMultiscreenSettingsEntities.Add(settings);
                // Saved before the map row is touched, so settings.Id holds its stored value when
                // it is copied into the map.
                await _context.SaveChangesAsync();

                // A map row is created only when the player has none. An existing row is repointed
                // below instead.
                if (joinMap == null)
                {
                    joinMap = new PlayerMultiscreenSettingsEntityPlayerEntityMap
                    {
                        PlayerId = playerId,
                        SettingsId = settings.Id
                    };
                    _context.PlayerMultiscreenSettingsEntityPlayerEntityMap.Add(joinMap);
                }
            }

            // Moves the player into this client's settings. For example, if the player is mapped
            // to settings A owned by client X and this is called for client Y, a new settings B is
            // created and the same map row is switched from A to B.
            joinMap.SettingsId = settings.Id;
            await _context.SaveChangesAsync();
        }

        public async Task<IQueryable<License>> GetLicensesViewableForUserAsync(IUser user, LicenseFilterDto dto = null)
        {
            // A point repository on the same unit of work, used only to load the tenant's subtree.
            var nodeReposistory = new BaseRepository<point>(UnitOfWork);

            var subNodes = await nodeReposistory.GetSubNodeAsync(user.Tenant.PointId);
            // Builds an in-memory tree rooted at the tenant's point from the loaded sub-nodes.
            var userNode = TreeNode<Guid>.Create(user.Tenant.PointId, subNodes);

            // Flattens the tree into a plain list of point ids. The Contains call below needs a
            // plain list so that EF can translate it into an IN list.
            var userNodes = userNode.GetAllDataNodes().Select(x => x.Value).ToList();
            
            // Keeps points in the user's subtree whose type is a customer. The point's own Id
            // serves as both ClientId and CustomerWorkplaceId.
            var customerQuery = _context.points.Where(point => userNodes.Contains(point.Id))
                .Join(
                    _context.pointtypes.Where(type => type.ControlType == "Customer"),
                    point => point.PointTypeID,
                    type => type.Id,
                    (point, type) => new
                    {
                        point,
                        type
                    }
                )
                .Select(x => new CustomerDto
                {
                    ClientId = x.point.Id,
                    CustomerName = x.point.Name,
                    CustomerNumber = x.point.Number,
                    CustomerWorkplaceId = x.point.Id,
                    CustomerParentId = x.point.ParentId
                });                

            // Pairs each customer with the licences whose OwnerClientId is that customer's point
            // Id. SelectMany then flattens the pairs, so customers without licences produce no
            // rows. For example, two customers with 3 and 0 licences yield 3 License rows.
            return customerQuery.Select(customer => new
                {
                    customer = customer,
                    licenses = _context.playerlicenses.Where(license => license.OwnerClientId == customer.ClientId)
                })
                .SelectMany(
                    result => result.licenses,
                    (result, license) => new License
                    {
                        ExpireDate = license.ExpireDate,
                        Email = license.LicenseEmail,
                        CreateDate = license.CreateDate,
                        LicenseActive = license.LicenseActive,
                        LicenseKey = license.LicenseKey,
                        LicenseName = license.LicenseName,
                        CustomerClientId = result.customer.ClientId,
                        CustomerName = result.customer.CustomerName,
                        CustomerNumber = result.customer.CustomerNumber,
                        CustomerWorkplaceId = result.customer.CustomerWorkplaceId,
                        OwnerClientId = license.OwnerClientId                        
                    }
                );
        }

        /// <summary>
        /// Looks a licence up by its LicenseKey, not by its row Id.
        /// </summary>
        public async Task<DbLicenseSettings> LoadLicenseAsync(Guid licenseId)
        {
            // An empty Guid skips the database call and gives null. Otherwise FirstOrDefaultAsync
            // takes an arbitrary match if several licences share a key, since no ordering is
            // applied.
            var license = licenseId == Guid.Empty ? null : await _context.playerlicenses
                .Where(pl => pl.LicenseKey == licenseId)
                .Select(pl => new
                {
                    pl.LicenseActive,
                    pl.CreateDate,
                    pl.LicenseEmail,
                    pl.ExpireDate,
                    pl.LicenseKey,
                    pl.LicenseName
                })
                .FirstOrDefaultAsync();
                
            // Stays null when no licence matches, so callers get null rather than an empty
            // settings object.
            DbLicenseSettings result = null;
            if (license != null)
            {
                // Stored create and expire values are converted with ToDateTime before being
                // exposed.
                result = new DbLicenseSettings
                {
                    Active = license.LicenseActive,
                    Create = license.CreateDate.ToDateTime(),
                    Email = license.LicenseEmail,
                    Expired = license.ExpireDate.ToDateTime(),
                    Key = license.LicenseKey,
                    Name = license.LicenseName
                };
            }
            
            return result;
        }

        public async Task<IQueryable<DbPlayerAddress>> GetLicenseAddressesViewableForUserAsync(IUser user, AddressFilterDto dto = null)
        {
            // Builds the same customer scope as GetLicensesViewableForUserAsync: the tenant
            // subtree filtered to customer points.
            var nodeReposistory = new BaseRepository<point>(UnitOfWork);

            var subNodes = await nodeReposistory.GetSubNodeAsync(user.Tenant.PointId);
            var userNode = TreeNode<Guid>.Create(user.Tenant.PointId, subNodes);
            var userNodes = userNode.GetAllDataNodes().Select(x => x.Value).ToList();
            
            var customerQuery = _context.points.Where(point => userNodes.Contains(point.Id))
                .Join(
                    _context.pointtypes.Where(type => type.ControlType == "Customer"),
                    point => point.PointTypeID,
                    type => type.Id,
                    (point, type) => new
                    {
                        point,
                        type
                    }
                )
                .Select(x => new CustomerDto
                {
                    ClientId = x.point.Id,
                    CustomerName = x.point.Name,
                    CustomerNumber = x.point.Number,
                    CustomerWorkplaceId = x.point.Id,
                    CustomerParentId = x.point.ParentId
                });                

            // For each customer, inner-joins its licences through the licence map to MAC address
            // and serial number rows, keeping only active licences. A licence yields one address
            // per map entry whose MAC and serial both exist, and licences missing either drop out.
            // For example, an active licence with two complete map entries gives two
            // DbPlayerAddress rows.
            return customerQuery.Select(customer => new
                {
                    customer = customer,                    
                    addresses = _context.playerlicenses
                        .Where(license => license.OwnerClientId == customer.ClientId)
                        .Join(
                            _context.playerlicensemaps,
                            x => x.Id,
                            x => x.LicenseID,
                            (license, licenseMap) => new
                            {
                                license,
                                licenseMap
                            })
                        .Join(
                            _context.playermacaddresses,
                            x => x.licenseMap.MacAddressId,
                            x => x.MacAddressId,
                            (lice, mac) => new
                            {
                                lice,
                                mac
                            })
                        .Join(
                            _context.playerserialnumbers,
                            x => x.lice.licenseMap.SerialId,
                            x => x.SerialId,
                            (lice, serial) => new
                            {
                                lice,
                                serial
                            })
                        .Where(x =>
                            x.lice.lice.license.LicenseActive)
                        .Select(x => new
                        {
                            LicenseId = x.lice.lice.licenseMap.LicenseID,
                            LicenseName = x.lice.lice.license.LicenseName,
                            LicenseActive = x.lice.lice.license.LicenseActive,
                            LicenseExpireDate = x.lice.lice.license.ExpireDate,
                            MacAddress = x.lice.mac.MacAddress,
                            MacId = x.lice.mac.MacAddressId,
                            SerialAddress = x.serial.SerialNumber,
                            SerialId = x.serial.SerialId
                        })
                })
                .SelectMany(
                    result => result.addresses,
                    (result, address) => new DbPlayerAddress
                    {
                        LicenseActive = address.LicenseActive,
                        LicenseExpireDate = address.LicenseExpireDate,
                        LicenseId = address.LicenseId,
                        LicenseName = address.LicenseName,
                        MacAddress = address.MacAddress,
                        MacId = address.MacId,
                        SerialAddress = address.SerialAddress,
                        SerialId = address.SerialId,
                        CustomerClientId = result.customer.ClientId,
                        CustomerName = result.customer.CustomerName,
                        CustomerNumber = result.customer.CustomerNumber
                    }
                );
        }
    }
}
