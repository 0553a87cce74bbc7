namespace TelleRo.WebApi.Data.Repositories.Impl
{
    #region Using

    using Cms.Auth;
    using Cms.EF.Entities;
    using Cms.Dto.Dal;
    using Cms.Dto.Dal.Common;
    using TelleRo.Dto.Dal.Music;
    using Contracts.Repositories;
    using Models.Bundles;
    using PlaylistCategories.Models;
    using Cms.Core.Extensions;
    using Cms.Core.Models;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Data.Entity;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;

    #endregion

    public class BundleRepository : BaseRepository<Bundle>, IBundleRepository
    {
        #region Private Fields

        private static Guid UserPlaylistCopyrightType = Cms.Core.Models.PlaylistCopyrightTypes.User;
        /// <summary>
        /// Value written to DbPlaylistDto.ContentType for bundles whose Video flag is true; the
        /// audio constant below is used otherwise.
        /// </summary>
        private const string VIDEO_PLAYLIST_CONTENET_TYPE = "video";
        private const string AUDIO_PLAYLIST_CONTENET_TYPE = "audio";
        /// <summary>
        /// Every query and write in this class runs on this context. It is the unit of work cast
        /// with "as", so a unit of work that is not an AppContext leaves it null and every call
        /// throws NullReferenceException.
        /// </summary>
        private readonly Cms.EF.Entities.AppContext _context;
        private readonly ILogger<BundleRepository> _logger;

        #endregion

        #region Constructors

        public BundleRepository(IUnitOfWork uow, ILogger<BundleRepository> logger) : base(uow)
        {
            // The same object backs both _context and UnitOfWork, so SaveChanges through either
            // one persists everything staged through the other.
            _context = uow as Cms.EF.Entities.AppContext;
            this._logger = logger;
        }
        #endregion

        #region Public Methods


        /// <summary>
        /// Adds the asynchronous.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="copyrightType">Type of the copyright.</param>
        /// <returns></returns>
        public async Task AddAsync(Bundle item, Guid copyrightType)
        {
            // Calls the base implementation, not the override below, so there is no recursion back
            // into this overload. The settings row needs item.BundleID, so the bundle must carry
            // its key by the time this returns.
            await base.AddAsync(item);
            var settings = new bundle_settings
            {
                SettingsID = Guid.NewGuid(),
                Tags = string.Empty,
                BundleID = item.BundleID,
                CopyrightType = copyrightType
            };

            // The settings row and anything the base call left pending are written together by
            // this save.
            this.UnitOfWork.Add(settings);
            await this.UnitOfWork.SaveChangesAsync();
        }

        /// <summary>
        /// Adds the asynchronous.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public override Task AddAsync(Bundle item)
        {
            return this.AddAsync(item, UserPlaylistCopyrightType);
        }

        /// <summary>
        /// Cleans the special events playlists asynchronous.
        /// </summary>
        /// <param name="playerId">The player identifier.</param>
        /// <returns></returns>
        public async Task CleanSpecialEventsPlaylistsAsync(Guid playerId)
        {
            // The rows are loaded first, because RemoveRange needs tracked entities.
            var rows = await this._context.specialeventsplaylists.Where(x => x.PlayerId == playerId).ToListAsync();
            // This only stages the deletion and does not save. Calling
            // UpdateSpecialEventsPlaylistsAsync next on the same context commits the removals and
            // the new rows in one SaveChangesAsync, which replaces a player's list.
            this._context.specialeventsplaylists.RemoveRange(rows);
        }

        /// <summary>
        /// Gets the available categories asynchronous.
        /// </summary>
        /// <returns></returns>
        public async Task<PlaylistCategoriesModel> GetAvailableCategoriesAsync()
        {

            // The three loads are awaited one after another, because one EF context cannot run
            // concurrent queries.
            var genres = await _context.PlaylistCategoryGenres.ToArrayAsync();
            var moods = await _context.PlaylistCategoryMoods.ToArrayAsync();
            var buisnessTypes = await _context.PlaylistCategoryBuisnessTypes.ToArrayAsync();

            // Genres take their id from GenreId, while business types and moods use Id. The shape
            // matches GetPlaylistCategoriesAsync, so callers can compare the full list with a
            // playlist's selection.
            return new PlaylistCategoriesModel
            {
                Genres = genres.Select(x => new PlaylistCategoryModel
                {
                    Id = x.GenreId,
                    Kind = PlaylistCategoryKind.Genre,
                    Name = x.Name,
                    CoverFileName = x.CoverFileName
                }).ToArray(),
                BuisnessTypes = buisnessTypes.Select(x => new PlaylistCategoryModel
                {
                    Id = x.Id,
                    Kind = PlaylistCategoryKind.BuisnessType,
                    Name = x.Name,
                    CoverFileName = x.CoverFileName
                }).ToArray(),
                Moods = moods.Select(x => new PlaylistCategoryModel
                {
                    Id = x.Id,
                    Kind = PlaylistCategoryKind.Mood,
                    Name = x.Name,
                    CoverFileName = x.CoverFileName
                }).ToArray()
            };
        }

        /// <summary>
        /// Gets the cover asynchronous.
        /// </summary>
        /// <param name="bundleId">The bundle identifier.</param>
        /// <returns></returns>
        public Task<byte[]> GetCoverAsync(Guid bundleId)
        {
            // Returns null both when the bundle has no settings row and when the row has no cover,
            // so callers cannot tell the two cases apart.
            return _context.bundle_settings.Where(s => s.BundleID == bundleId).Select(s => s.Cover).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Gets the linked players count asynchronous.
        /// </summary>
        /// <param name="bundleId">The bundle identifier.</param>
        /// <returns></returns>
        public async Task<int> GetLinkedPlayersCountAsync(Guid bundleId)
        {
            // Counts join rows, not distinct players. A player with two playlistext rows for this
            // bundle is counted twice.
            return await (from player in _context.players
                    join playlistext in _context.playlistexts
                    on player.PlayerID equals playlistext.PlayerID
                    where playlistext.BundleID == bundleId
                    select player.PlayerID).CountAsync();
        }

        /// <summary>
        /// Gets the name asynchronous.
        /// </summary>
        /// <param name="bundle">The bundle.</param>
        /// <returns></returns>
        public async Task<string> GetNameAsync(Bundle bundle)
        {
            // A null bundle, as from GetNameAsync(Guid) on an unknown id, yields null instead of
            // throwing.
            if (bundle == null)
            {
                return null;
            }

            // A bundle without a base playlist is shown under its own name. A derived bundle is
            // shown under the name of the bundle it came from.
            var hasBase = bundle.BasePlaylistID.HasValue;
            if (hasBase == false)
            {
                return bundle.Name;
            }

            // BasePlaylistID is matched against playlistexts.PlaylistID, and that row's BundleID
            // leads to the base bundle. GetNamesMapAsync instead matches BasePlaylistID directly
            // against bundles.BundleID.
            var baseName = await (from playlist in _context.playlistexts
                                  join baseBundle in _context.bundles
                                  on playlist.BundleID equals baseBundle.BundleID
                                  where playlist.PlaylistID == bundle.BasePlaylistID
                                  select baseBundle.Name).FirstOrDefaultAsync();

            // Null when no playlistext row matches. The bundle's own Name is not used as a
            // fallback here.
            return baseName;
        }

        /// <summary>
        /// Gets the name asynchronous.
        /// </summary>
        /// <param name="bundleId">The bundle identifier.</param>
        /// <returns></returns>
        public async Task<string> GetNameAsync(Guid bundleId)
        {
            // FindAsync comes from the base repository. A missing id gives a null bundle, and the
            // overload above turns that into a null name.
            var bundle = await this.FindAsync(bundleId);
            return await this.GetNameAsync(bundle);
        }

        /// <summary>
        /// Gets the names map asynchronous.
        /// </summary>
        /// <param name="bundleIdsArray">The bundle ids array.</param>
        /// <returns></returns>
        public async Task<IDictionary<Guid, string>> GetNamesMapAsync(Guid[] bundleIdsArray)
        {
            // Self left join: each requested bundle is paired with the bundle whose BundleID
            // equals its BasePlaylistID, or with nothing when it has no base or the base is gone.
            // The Contains filter over the array becomes a SQL IN list.
            var bundleIdsWithSourceNames = await (from playlist in _context.bundles
                                                  join srcPlaylist in _context.bundles
                                                  on playlist.BasePlaylistID equals srcPlaylist.BundleID into p
                                                  from srcPlaylist in p.DefaultIfEmpty()
                                                  where bundleIdsArray.Contains(playlist.BundleID)
                                                  select new
                                                  {
                                                      // srcPlaylist is null after DefaultIfEmpty when
                                                      // nothing matched. Inside the query EF turns
                                                      // srcPlaylist.Name into NULL instead of throwing.
                                                      playlist.BundleID,
                                                      playlist.Name,
                                                      SrcName = srcPlaylist.Name
                                                  }).ToListAsync();

            // The base name wins over the bundle's own name. If A is based on B named "Lounge", A
            // maps to "Lounge"; a bundle with no base maps to its own name. Ids not found in the
            // table are absent from the dictionary.
            return bundleIdsWithSourceNames.ToDictionary(x => x.BundleID, x => (x.SrcName ?? x.Name));
        }

        /// <summary>
        /// Gets the player ids by playlist identifier asynchronous.
        /// </summary>
        /// <param name="playlistId">The playlist identifier.</param>
        /// <param name="clientId">The client identifier.</param>
        /// <returns></returns>
        public Task<List<Guid>> GetPlayerIdsByPlaylistIdAsync(Guid playlistId, Guid clientId)
        {
            // playlistId is compared with playlistexts.BundleID. Only players of the given client
            // are returned, and a player appears once per link row.
            return (from ps in _context.playlistexts
                    join p in _context.players
                    on ps.PlayerID equals p.PlayerID
                    where ps.BundleID == playlistId && p.ClientID == clientId
                    select p.PlayerID).ToListAsync();
        }

        /// <summary>
        /// Gets the playlist categories asynchronous.
        /// </summary>
        /// <param name="playlistId">The playlist identifier.</param>
        /// <returns></returns>
        public async Task<PlaylistCategoriesModel> GetPlaylistCategoriesAsync(Guid playlistId)
        {

            // The three category collections are loaded eagerly and without tracking. The result
            // is read-only, and edits to it would not be saved.
            var bundle = await _context.bundles
                .Include(x => x.PlaylistCategoriesGenres)
                .Include(x => x.PlaylistCategoriesMoods)
                .Include(x => x.PlaylistCategoriesBuisnessTypes)
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.BundleID == playlistId);

            // An unknown playlist gives null rather than an empty model. Callers can tell "no such
            // playlist" from "no categories".
            if (bundle == null)
            {
                return null;
            }

            // The Includes above filled these collections, so they are copied to arrays without
            // further queries.
            var genres = bundle.PlaylistCategoriesGenres.ToArray();
            var moods = bundle.PlaylistCategoriesMoods.ToArray();
            var buisnessTypes = bundle.PlaylistCategoriesBuisnessTypes.ToArray();

            return new PlaylistCategoriesModel
            {
                Genres = genres.Select(x => new PlaylistCategoryModel
                {
                    Id = x.GenreId,
                    Kind = PlaylistCategoryKind.Genre,
                    Name = x.Name,
                    CoverFileName = x.CoverFileName
                }).ToArray(),
                BuisnessTypes = buisnessTypes.Select(x => new PlaylistCategoryModel
                {
                    Id = x.Id,
                    Kind = PlaylistCategoryKind.BuisnessType,
                    Name = x.Name,
                    CoverFileName = x.CoverFileName
                }).ToArray(),
                Moods = moods.Select(x => new PlaylistCategoryModel
                {
                    Id = x.Id,
                    Kind = PlaylistCategoryKind.Mood,
                    Name = x.Name,
                    CoverFileName = x.CoverFileName
                }).ToArray()
            };
        }

        /// <summary>
        /// Gets the special events playlists asynchronous.
        /// </summary>
        /// <param name="playerId">The player identifier.</param>
        /// <returns></returns>
        public async Task<IEnumerable<PublicBundle>> GetSpecialEventsPlaylistsAsync(Guid playerId)
        {
            // The playlistexts, players and clients joins only require the player to have at least
            // one link row with an existing client. A player with none gets an empty result even
            // if it has special-event rows. The specialeventsplaylists join is keyed on the
            // playerId parameter, so every playlistext row repeats the same special playlists.
            var playlists = await (from p in this._context.playlistexts
                                   join player in this._context.players
                                   on p.PlayerID equals player.PlayerID
                                   join c in this._context.clients
                                   on player.ClientID equals c.ClientId
                                   join spec in this._context.specialeventsplaylists
                                   on playerId equals spec.PlayerId
                                   join b in this._context.bundles
                                   on spec.PlaylistId equals b.BundleID
                                   where p.PlayerID == playerId
                                   select new PublicBundle
                                   {
                                       // Only bundle columns are projected, so Distinct below
                                       // collapses the repeats from multiple playlistext rows to
                                       // one entry per special playlist.
                                       Duration = b.DurationMs,
                                       Id = b.BundleID,
                                       Name = b.Name,
                                       Shuffle = b.Shuffle,
                                       Updated = b.Updated
                                   }).Distinct().ToListAsync();

            return playlists;
        }

        /// <summary>
        /// Gets the name of the user playlists using track by track"s urn map asynchronous.
        /// </summary>
        /// <param name="clientId">The client identifier.</param>
        /// <param name="trackUrn">The track urn.</param>
        /// <returns></returns>
        public async Task<Dictionary<Guid, string>> GetUserPlaylistsUsingTrackByTrackUrnMapAsync(Guid clientId, Guid trackUrn)
        {
            // URN is stored as text, so the Guid is compared through ToString(), which uses the
            // lowercase hyphenated format. Stored URNs in another format will not match.
            var playlists = await (from playlist in _context.bundles
                                   join track in _context.coredesigns
                                   on playlist.BundleID equals track.BundleID
                                   where playlist.ClientId == clientId && track.URN == trackUrn.ToString()
                                   select new { playlist.BundleID, playlist.Name }).Distinct().ToListAsync();

            // Distinct above makes each (BundleID, Name) pair unique. A playlist holding the same
            // track several times therefore does not make ToDictionary throw on a duplicate key.
            return playlists.ToDictionary(pl => pl.BundleID, pl => pl.Name);
        }


        /// <summary>
        /// Recalculates the playlist duration asynchronous.
        /// </summary>
        /// <param name="playlistId">The playlist identifier.</param>
        /// <returns></returns>
        public async Task RecalculatePlaylistDurationAsync(Guid playlistId)
        {
            // An unknown playlist id does nothing and does not throw.
            var playlist = await _context.bundles.SingleOrDefaultAsync(p => p.BundleID == playlistId);
            if (playlist != null)
            {
                // The SQL SUM of track durations is null when the playlist has no tracks, and the
                // ?? turns that into 0. Tracks of 1000 and 2500 ms give 3500.
                playlist.DurationMs = await _context.coredesigns
                    .Where(cd => cd.BundleID == playlistId)
                    .SumAsync(x => x.DurationMs) ?? 0;
                // This save also writes any other changes pending on the shared context.
                await _context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Sets the type of the copyright asynchronous.
        /// </summary>
        /// <param name="bundleId">The bundle identifier.</param>
        /// <param name="copyrightType">Type of the copyright.</param>
        /// <returns></returns>
        public async Task SetCopyrightTypeAsync(Guid bundleId, Guid copyrightType)
        {
            if (copyrightType == Guid.Empty)
            {
                return;
            }

            // Bundles without a settings row are skipped silently. Only AddAsync and
            // CopyPlaylistById create that row.
            var settings = await _context.bundle_settings.FirstOrDefaultAsync(x => x.BundleID == bundleId);
            if (settings == null)
            {
                return;
            }

            settings.CopyrightType = copyrightType;
            await this.UnitOfWork.SaveChangesAsync();
        }

        /// <summary>
        /// Sets the cover asynchronous.
        /// </summary>
        /// <param name="bundleId">The bundle identifier.</param>
        /// <param name="cover">The cover.</param>
        public async Task SetCoverAsync(Guid bundleId, byte[] cover)
        {
            // Unlike SetCopyrightTypeAsync, no value is filtered here, so passing null clears the
            // stored cover. A missing settings row is skipped silently.
            var settings = await _context.bundle_settings.FirstOrDefaultAsync(x => x.BundleID == bundleId);
            if (settings == null)
            {
                return;
            }

            settings.Cover = cover;
            await this.UnitOfWork.SaveChangesAsync();
        }

        /// <summary>
        /// Updates the asynchronous.
        /// </summary>
        /// <param name="bundle">The bundle.</param>
        public Task UpdateAsync(Bundle bundle)
        {
            // Marks the whole bundle as changed and saves at once. Every column is taken from the
            // passed instance.
            this.UnitOfWork.Update(bundle);
            return this.UnitOfWork.SaveChangesAsync();
        }

        /// <summary>
        /// Updates the special events playlists asynchronous.
        /// </summary>
        /// <param name="playerId">The player identifier.</param>
        /// <param name="newPlaylistIds">The new playlist ids.</param>
        /// <returns></returns>
        public Task UpdateSpecialEventsPlaylistsAsync(Guid playerId, IEnumerable<Guid> newPlaylistIds)
        {
            // Only adds rows. Existing assignments and duplicate ids are not checked, so replacing
            // a list needs CleanSpecialEventsPlaylistsAsync first on the same context. An empty
            // sequence just saves whatever is pending.
            foreach (var id in newPlaylistIds)
            {
                this._context.specialeventsplaylists.Add(new specialeventsplaylists
                {
                    PlayerId = playerId,
                    PlaylistId = id
                });
            }

            return this._context.SaveChangesAsync();
        }

        /// <summary>
        /// Checks the playlist is special asynchronous.
        /// </summary>
        /// <param name="playlistId">The playlist identifier.</param>
        /// <returns></returns>
        public Task<bool> CheckPlaylistIsSpecialAsync(Guid playlistId)
        {
            // True if any player has this playlist as a special-event playlist.
            return _context.specialeventsplaylists.AnyAsync(x => x.PlaylistId == playlistId);
        }

        /// <summary>
        /// Synchronous deep copy. The new bundle is built and saved first, so its key exists in the
        /// database. Tracks, settings and category links are then staged against that key. Only the
        /// bundle is saved inside this method; the rest needs a later SaveChanges on this context.
        /// A missing source makes CopyPlaylist throw ArgumentNullException before anything is
        /// added.
        /// </summary>
        public Guid CopyPlaylistById(Guid srcUserPlaylistId, string copyName, Guid userId, PlaylistCopyOverrideSettings overrideSettings = null)
        {
            var srcPlaylist = _context.bundles.SingleOrDefault(x => x.BundleID == srcUserPlaylistId);
            var copyPlalist = CopyPlaylist(srcPlaylist, copyName, userId);


            #region overload

            // Overrides are optional. Each one replaces the value copied from the source only when
            // it is set.
            if (overrideSettings != null)
            {
                //client id
                if ((overrideSettings.ClientId.HasValue) && (overrideSettings.ClientId != null) && (overrideSettings.ClientId != Guid.Empty))
                {
                    // The client override applies only when it holds a non-empty Guid. Otherwise
                    // the source's ClientId is kept.
                    copyPlalist.ClientId = (Guid)overrideSettings.ClientId;
                }

                //is pbulic
                if (overrideSettings.Public != null)
                {
                    // A non-null Public override replaces the source's flag, whether true or
                    // false.
                    copyPlalist.Public = (bool)overrideSettings.Public;
                }
            }
            #endregion

            _context.bundles.Add(copyPlalist);
            // This first save persists only the new bundle and whatever else was already pending.
            _context.SaveChanges();

            // Source tracks are read without tracking, so the copies built from them are the only
            // coredesign entities this step adds.
            var srcTracks = _context.coredesigns.Where(x => x.BundleID == srcUserPlaylistId)
                .AsNoTracking()
                .ToList()
                .AsReadOnly();

            // The copies get new DesignIDs and are renumbered from zero in source order; see
            // CopyPlaylistTracks.
            var copyTracks = CopyPlaylistTracks(copyPlalist.BundleID, srcTracks);

            _context.coredesigns.AddRange(copyTracks);

            var srcSettings = _context.bundle_settings.SingleOrDefault(x => x.BundleID == srcUserPlaylistId);
            var copySettings = CopyPlaylistSettings(copyPlalist.BundleID, srcSettings);

            #region overload

            if (overrideSettings != null && copySettings != null)
            {
                // copyright type
                if ((overrideSettings.CopyrightTypeId.HasValue) && (overrideSettings.CopyrightTypeId != null) && (overrideSettings.CopyrightTypeId != Guid.Empty))
                {
                    copySettings.CopyrightType = (Guid)overrideSettings.CopyrightTypeId;
                }
            }
            #endregion


            if (copySettings != null)
            {
                _context.bundle_settings.Add(copySettings);
            }

            // The map rows built by the Copy helpers serve only to carry ids. Each id is resolved
            // with Find to a category entity, which is added to the new bundle's navigation
            // collection. EF then writes the link rows on the next save.
            var srcGenres = _context.PlaylistCategoriesGenrePlaylistMaps.Where(x => x.PlaylistId == srcUserPlaylistId).AsNoTracking().ToList().AsReadOnly();
            var copyGenres = CopyPlaylistGenres(copyPlalist.BundleID, srcGenres);
            copyGenres.ToList().ForEach(x => copyPlalist.PlaylistCategoriesGenres.Add(_context.PlaylistCategoryGenres.Find(x.GenreId)));

            var srcMoods = _context.PlaylistCategoriesMoodPlaylistMaps.Where(x => x.PlaylistId == srcUserPlaylistId).AsNoTracking().ToList().AsReadOnly();
            var copyMoods = CopyPlaylistMoods(copyPlalist.BundleID, srcMoods);
            copyMoods.ToList().ForEach(x => copyPlalist.PlaylistCategoriesMoods.Add(_context.PlaylistCategoryMoods.Find(x.MoodId)));

            var srcBuisnessTypes = _context.PlaylistCategoriesBuisnessTypePlaylistMaps.Where(x => x.PlaylistId == srcUserPlaylistId).AsNoTracking().ToList().AsReadOnly();
            var copyBuisnessTypes = CopyPlaylistBuisnessTypes(copyPlalist.BundleID, srcBuisnessTypes);
            copyBuisnessTypes.ToList().ForEach(x => copyPlalist.PlaylistCategoriesBuisnessTypes.Add(_context.PlaylistCategoryBuisnessTypes.Find(x.BuisnessTypeId)));

            return copyPlalist.BundleID;
        }

        /// <summary>
        /// Returns Guid.Empty when no track has this DesignID. SingleOrDefault throws if more than
        /// one does.
        /// </summary>
        public Guid GetPlaylistIdByTrackId(Guid trackId)
        {
            return _context.coredesigns.Where(t => t.DesignID == trackId).Select(t => t.BundleID).SingleOrDefault();
        }

        public DbPlaylistDto GetSharedPlaylistById(Guid playlistId)
        {
            // Only bundles flagged as shared are returned. A private or unknown id gives null.
            var rawPlaylist = _context.bundles.FirstOrDefault(x => x.BundleID == playlistId && x.Shared == true);
            if (rawPlaylist == null)
            {
                return null;
            }

            var playlist = new DbPlaylistDto
            {
                Duration = TimeSpan.FromMilliseconds(rawPlaylist.DurationMs),
                Id = rawPlaylist.BundleID,
                Name = rawPlaylist.Name,
                Shuffle = rawPlaylist.Shuffle,
                Updated = rawPlaylist.Updated,
                ContentType = rawPlaylist.Video ? VIDEO_PLAYLIST_CONTENET_TYPE : AUDIO_PLAYLIST_CONTENET_TYPE
            };

            return playlist;
        }

        public DbPlaylistDto[] GetSharedPlaylists()
        {
            // ToArray runs the filter in SQL. The DTO projection with TimeSpan.FromMilliseconds
            // and the content-type choice then runs in memory.
            var data = _context.bundles
                .Where(p => p.Shared == true).ToArray()
                .Select(x => new DbPlaylistDto
                {
                    Duration = TimeSpan.FromMilliseconds(x.DurationMs),
                    Id = x.BundleID,
                    Name = x.Name,
                    Shuffle = x.Shuffle,
                    Updated = x.Updated,
                    ContentType = x.Video ? VIDEO_PLAYLIST_CONTENET_TYPE : AUDIO_PLAYLIST_CONTENET_TYPE
                });

            return data.ToArray();
        }

        public DbPlaylistDto[] GetSharedPlaylistsByBuisnessTypeId(long buisnessTypeId)
        {
            // Inner join with the business-type map. A playlist appears once per map row matching
            // the id, and shared playlists with no matching map row are left out.
            var data = _context.bundles
                 .Join(_context.PlaylistCategoriesBuisnessTypePlaylistMaps,
                 p => p.BundleID,
                 m => m.PlaylistId,
                 (p, m) => new
                 {
                     p,
                     m
                 }
                 )
                 .Where(x => x.p.Shared == true && x.m.BuisnessTypeId == buisnessTypeId).ToArray()
                 .Select(x => x.p)
                 .Select(x =>
                 {
                     var playlist = new DbPlaylistDto
                     {
                         Duration = TimeSpan.FromMilliseconds(x.DurationMs),
                         Id = x.BundleID,
                         Name = x.Name,
                         Shuffle = x.Shuffle,
                         Updated = x.Updated,
                         ContentType = x.Video ? VIDEO_PLAYLIST_CONTENET_TYPE : AUDIO_PLAYLIST_CONTENET_TYPE
                     };

                     return playlist;
                 });

            return data.ToArray();
        }

        public DbPlaylistDto[] GetSharedPlaylistsByGenreId(long genreId)
        {
            // Same shape as the business-type lookup, filtered through the genre map.
            var data = _context.bundles
                .Join(_context.PlaylistCategoriesGenrePlaylistMaps,
                p => p.BundleID,
                m => m.PlaylistId,
                (p, m) => new
                {
                    p,
                    m
                }
                )
                .Where(x => x.p.Shared == true && x.m.GenreId == genreId).ToArray()
                .Select(x => x.p)
                .Select(x =>
                {
                    var playlist = new DbPlaylistDto
                    {
                        Duration = TimeSpan.FromMilliseconds(x.DurationMs),
                        Id = x.BundleID,
                        Name = x.Name,
                        Shuffle = x.Shuffle,
                        Updated = x.Updated,
                        ContentType = x.Video ? VIDEO_PLAYLIST_CONTENET_TYPE : AUDIO_PLAYLIST_CONTENET_TYPE
                    };

                    return playlist;
                }); ;



            return data.ToArray();
        }

        public DbPlaylistDto[] GetSharedPlaylistsByMoodId(long moodId)
        {
            // Same shape again, filtered through the mood map.
            var data = _context.bundles
                .Join(_context.PlaylistCategoriesMoodPlaylistMaps,
                p => p.BundleID,
                m => m.PlaylistId,
                (p, m) => new
                {
                    p,
                    m
                }
                )
               .Where(x => x.p.Shared == true && x.m.MoodId == moodId).ToArray()
               .Select(x => x.p)
               .Select(x =>
               {
                   var playlist = new DbPlaylistDto
                   {
                       Duration = TimeSpan.FromMilliseconds(x.DurationMs),
                       Id = x.BundleID,
                       Name = x.Name,
                       Shuffle = x.Shuffle,
                       Updated = x.Updated,
                       ContentType = x.Video ? VIDEO_PLAYLIST_CONTENET_TYPE : AUDIO_PLAYLIST_CONTENET_TYPE
                   };

                   return playlist;
               });


            return data.ToArray();
        }

        public Task RemovePlayerReelsByTagAsync(Guid playerId, int tagId)
        {
            // Selects the player's reels whose playlist carries the given tag, via the
            // playlist-tag map.
            var rows = (from r in _context.reels
                        join rt in _context.PlaylistTagMaps
                        on r.BundleID equals rt.PlaylistId
                        where r.PlayerID == playerId && rt.TagId == tagId
                        select r);

            // Passing the query to RemoveRange runs it to load the matching reels. The save below
            // then deletes them. No matching rows results in a save with only other pending
            // changes.
            _context.reels.RemoveRange(rows);
            return _context.SaveChangesAsync();
        }

        public void RemovePlaylistById(Guid userPlaylistId)
        {
            // Stages the removal only; nothing is deleted until the next SaveChanges. An unknown
            // id is ignored. What happens to the bundle's tracks, settings and links depends on
            // the model's delete rules.
            var playlist = _context.bundles.SingleOrDefault(x => x.BundleID == userPlaylistId);

            if (playlist != null)
            {
                _context.bundles.Remove(playlist);
            }
        }

        #endregion

        #region Protected Methods

        protected override Task<Bundle> FindCoreAsync(params object[] id)
        {
            // The key comes from the base class's GetId helper. The lookup returns null for an
            // unknown BundleID.
            var bundleId = GetId<Guid>(id);
            return _context.bundles.FirstOrDefaultAsync(b => b.BundleID == bundleId);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds an unsaved copy with a new key. BasePlaylistID is cleared, so the copy stands
        /// alone and GetNameAsync shows its own name. UserId becomes the copying user and Updated
        /// the current local time. Shared is not copied, so the copy keeps the entity's default.
        /// </summary>
        private Bundle CopyPlaylist(Bundle srcPlaylist, string newName, Guid userId)
        {
            if (srcPlaylist != null)
            {
                var copyPlaylist = new Bundle
                {
                    Archived = srcPlaylist.Archived,
                    BasePlaylistID = null,
                    BundleID = Guid.NewGuid(),
                    ClientId = srcPlaylist.ClientId,
                    DurationMs = srcPlaylist.DurationMs,
                    IsReel = srcPlaylist.IsReel,
                    Name = newName,
                    Public = srcPlaylist.Public,
                    Shuffle = srcPlaylist.Shuffle,
                    Updated = DateTime.Now,
                    UserId = userId,
                    Video = srcPlaylist.Video
                };

                return copyPlaylist;
            }
            else
            {
                // A missing source playlist throws ArgumentNullException, so nothing is added to
                // the context.
                throw new ArgumentNullException(nameof(srcPlaylist));
            }

        }


        private IReadOnlyCollection<PlaylistCategoriesBuisnessTypePlaylistMap> CopyPlaylistBuisnessTypes(Guid newPlaylistId, IReadOnlyCollection<PlaylistCategoriesBuisnessTypePlaylistMap> srcBuisnessTypes)
        {
            // Re-points each business-type link at the new playlist id, keeping the category id.
            var copiedBuisnessTypes = srcBuisnessTypes.Select(x => new PlaylistCategoriesBuisnessTypePlaylistMap
            {
                BuisnessTypeId = x.BuisnessTypeId,
                PlaylistId = newPlaylistId

            }).ToList().AsReadOnly();
            return copiedBuisnessTypes;
        }

        private IReadOnlyCollection<PlaylistCategoriesGenrePlaylistMap> CopyPlaylistGenres(Guid newPlaylistId, IReadOnlyCollection<PlaylistCategoriesGenrePlaylistMap> srcGenres)
        {
            var copiedGenres = srcGenres.Select(x => new PlaylistCategoriesGenrePlaylistMap
            {
                GenreId = x.GenreId,
                PlaylistId = newPlaylistId
            }).ToList().AsReadOnly();

            return copiedGenres;
        }

        private IReadOnlyCollection<PlaylistCategoriesMoodPlaylistMap> CopyPlaylistMoods(Guid newPlaylistId, IReadOnlyCollection<PlaylistCategoriesMoodPlaylistMap> srcMoods)
        {
            var copiedMoods = srcMoods.Select(x => new PlaylistCategoriesMoodPlaylistMap
            {
                MoodId = x.MoodId,
                PlaylistId = newPlaylistId

            }).ToList().AsReadOnly();

            return copiedMoods;
        }


        /// <summary>
        /// A null source settings row gives null, which CopyPlaylistById treats as "no settings to
        /// copy".
        /// </summary>
        private bundle_settings CopyPlaylistSettings(Guid newPlaylistId, bundle_settings srcSettings)
        {
            if (srcSettings == null)
            {
                return null;
            }
            // A fresh SettingsID is generated for the copy. Cover is assigned by reference, so the
            // copy holds the same byte array instance as the source entity.
            var copiedSettings = new bundle_settings
            {
                BundleID = newPlaylistId,
                CopyrightType = srcSettings.CopyrightType,
                Cover = srcSettings.Cover,
                Notes = srcSettings.Notes,
                SettingsID = Guid.NewGuid(),
                SimilarArtistTracksStep = srcSettings.SimilarArtistTracksStep,
                UpdatePeriod = srcSettings.UpdatePeriod,
                UpdatesVolume = srcSettings.UpdatesVolume,
                Tags = srcSettings.Tags
            };
            return copiedSettings;
        }

        private IReadOnlyCollection<CoreDesign> CopyPlaylistTracks(Guid newPlaylistId, IReadOnlyCollection<CoreDesign> srcTracks)
        {
            // The counter is captured by the Select lambda and incremented once per element. It
            // runs during the ToList inside this method.
            var orderCounter = 0;
            // Tracks are sorted by their old position and numbered from zero. Source orders 3, 7
            // and 10 become 0, 1 and 2. Each copy gets a new DesignID and the current local time
            // as Added.
            var copiedTrack = srcTracks.OrderBy(x => x.BundleOrder).Select(x => new CoreDesign
            {
                Added = DateTime.Now,
                BundleID = newPlaylistId,
                BundleOrder = orderCounter++,
                Checksum = x.Checksum,
                DesignID = Guid.NewGuid(),
                DurationMs = x.DurationMs,
                TrackName = x.TrackName,
                URN = x.URN
            }).ToList().AsReadOnly();

            return copiedTrack;
        }
        #endregion
    }
}
