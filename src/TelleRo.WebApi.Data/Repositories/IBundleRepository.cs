using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelleRo.Cms.Dto.Dal.Common;
using TelleRo.Cms.EF.Entities;
using TelleRo.Dto.Dal.Music;
using TelleRo.WebApi.Data.Contracts.Repositories;
using TelleRo.WebApi.Data.PlaylistCategories.Models;

namespace TelleRo.WebApi.Data.Repositories
{
    public interface IBundleRepository : IRepository<Bundle>
    {
        Task AddAsync(Bundle item, Guid copyrightType);

        Task CleanSpecialEventsPlaylistsAsync(Guid playerId);

        Task<PlaylistCategoriesModel> GetAvailableCategoriesAsync();

        Task<byte[]> GetCoverAsync(Guid bundleId);

        Task<int> GetLinkedPlayersCountAsync(Guid bundleId);

        Task<string> GetNameAsync(Bundle bundle);

        Task<string> GetNameAsync(Guid bundleId);

        /// <summary>
        /// Takes a batch of ids and returns a dictionary from each id to a string, so callers can
        /// resolve many at once.
        /// </summary>
        Task<IDictionary<Guid, string>> GetNamesMapAsync(Guid[] bundleIdsArray);

        Task<List<Guid>> GetPlayerIdsByPlaylistIdAsync(Guid playlistId, Guid clientId);

        Task<PlaylistCategoriesModel> GetPlaylistCategoriesAsync(Guid playlistId);

        Task<IEnumerable<PublicBundle>> GetSpecialEventsPlaylistsAsync(Guid playerId);

        Task<Dictionary<Guid, string>> GetUserPlaylistsUsingTrackByTrackUrnMapAsync(Guid clientId, Guid trackUrn);

        Task RecalculatePlaylistDurationAsync(Guid playlistId);

        Task SetCopyrightTypeAsync(Guid bundleId, Guid copyrightType);

        Task SetCoverAsync(Guid bundleId, byte[] cover);

        Task UpdateAsync(Bundle bundle);

        Task UpdateSpecialEventsPlaylistsAsync(Guid playerId, IEnumerable<Guid> newPlaylistIds);

        Task<bool> CheckPlaylistIsSpecialAsync(Guid playlistId);

        /// <summary>
        /// overrideSettings defaults to null when omitted, and the method returns the Guid of the
        /// new copy.
        /// </summary>
        Guid CopyPlaylistById(Guid srcUserPlaylistId, string copyName, Guid userId, PlaylistCopyOverrideSettings overrideSettings = null);

        Guid GetPlaylistIdByTrackId(Guid trackId);

        DbPlaylistDto GetSharedPlaylistById(Guid playlistId);

        DbPlaylistDto[] GetSharedPlaylists();

        /// <summary>
        /// These category filters take long ids, whereas PlaylistCategoryModel.Id is an int?.
        /// </summary>
        DbPlaylistDto[] GetSharedPlaylistsByBuisnessTypeId(long buisnessTypeId);

        DbPlaylistDto[] GetSharedPlaylistsByGenreId(long genreId);

        DbPlaylistDto[] GetSharedPlaylistsByMoodId(long moodId);

        Task RemovePlayerReelsByTagAsync(Guid playerId, int tagId);

        void RemovePlaylistById(Guid userPlaylistId);
    }
}
