/*
 * Stores and reads schedule templates, the playlist schedules linked to them through a mapping
 * table, and the playlist rows of players, all through one AppContext taken from the unit of work.
 * Reads filter by owning client and copy entities into Db transfer objects, turning the JSON
 * weekday string back into a bool array. Most writes only stage changes for the caller to save.
 * Creating a template or new schedules calls SaveChanges at once so that their Id values can be
 * read back, and CreateSchedulesAndAddToTemplate depends on this order: schedules are saved first,
 * then their ids become mapping rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelleRo.Cms.EF.Entities;
using TelleRo.Cms.Core.Extensions;
using Newtonsoft.Json;
using System.Collections;
using TelleRo.Cms.EF.Entities.ScheduleTemplates;
using TelleRo.Dto.Dal.ScheduleTemplates;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.ScheduleTemplates
{
    public class ScheduleTemplateRepostory : IScheduleTemplateRepository
    {
        private readonly AppContext _context;

        public ScheduleTemplateRepostory(IUnitOfWork uow)
        {
            // The unit of work must be the AppContext itself; any other implementation, like null,
            // gets an ArgumentNullException.
            _context = uow as AppContext ?? throw new ArgumentNullException(nameof(uow));
        }

        public void CreateSchedulesAndAddToTemplate(long templateId, IReadOnlyCollection<DbPlaylistSchedule> dbNewSchedules)
        {
            // The helper has already saved, so these are the Id values the entities hold after
            // that save. The mapping rows below are only staged. Empty input adds nothing and
            // creates no mappings.
            var scheduleIds = CreatePlaylistScheduleEntitites(dbNewSchedules).Select(x => x.Id).ToList().AsReadOnly();
            CreateScheduleTemplateMappings(templateId, scheduleIds);
        }

        public long CreateTemplate(DbScheduleTemplate template)
        {
            return CreateTemplateEntity(template);
        }

        public IReadOnlyCollection<DbScheduleTemplate> GetClientScheduleTemplates(Guid ownerClientId)
        {
            // The projection runs inside the query, so only the listed columns are read. A client
            // with no templates gets an empty collection.
            return _context.ScheduleTemplates
                .Where(x => x.OwnedByClientId == ownerClientId)
                .Select(
                    x =>
                        new DbScheduleTemplate
                        {
                            CopyrightTypeId = x.CopyrightTypeId,
                            CreatedAtUtc = x.CreatedAtUtc,
                            CreatedByUserId = x.CreatedByUserId,
                            Id = x.Id,
                            Name = x.Name,
                            OwnedByClientId = x.OwnedByClientId,
                            UpdatedAtUtc = x.UpdatedAtUtc
                        }
                ).ToList().AsReadOnly();
        }

        public DbScheduleTemplate GetTemplateById(long templateId, Guid ownerClientId)
        {
            // A template owned by another client counts as not found. SingleOrDefault throws if
            // more than one row matches.
            var template = _context.ScheduleTemplates
                .Where(t => t.OwnedByClientId == ownerClientId && t.Id == templateId).SingleOrDefault();

            if (template == null)
            {
                throw new KeyNotFoundException($"Schedule template with id = {templateId} not found");
            }

            return new DbScheduleTemplate
            {
                CopyrightTypeId = template.CopyrightTypeId,
                CreatedAtUtc = template.CreatedAtUtc,
                CreatedByUserId = template.CreatedByUserId,
                Id = template.Id,
                Name = template.Name,
                OwnedByClientId = template.OwnedByClientId,
                UpdatedAtUtc = template.UpdatedAtUtc
            };
        }

        public IReadOnlyCollection<DbPlaylistSchedule> GetTemplateSchedules(long templateId, Guid ownerClientId)
        {
            // Ownership is checked on the template through the join, not on each schedule. ToList
            // runs the query before the Select, because the JSON deserialization can only run in
            // memory.
            return (from map in _context.ScheduleTemplateMaps
                    join template in _context.ScheduleTemplates on map.ScheduleTemplateId equals template.Id
                    join schedule in _context.PlaylistSchedules on map.PlaylistScheduleId equals schedule.Id
                    where template.Id == templateId && template.OwnedByClientId == ownerClientId
                    select schedule)
                .ToList()
                .Select(x => new DbPlaylistSchedule
                {
                    DateEnd = x.DateEnd,
                    DateStart = x.DateStart,
                    ForPlaylistId = x.ForPlaylistId,
                    Id = x.Id,
                    OwnedByClientId = x.OwnedByClientId,
                    Percent = x.Percent,
                    Shuffle = x.Shuffle,
                    TimeEnd = x.TimeEnd,
                    TimeStart = x.TimeStart,
                    WeekDays = JsonConvert.DeserializeObject<bool[]>(x.WeekDaysStr)
                }).ToList().AsReadOnly();
        }

        public void RemoveSchedulesById(IReadOnlyCollection<long> deletedScheduleIds)
        {
            // Matching is by id alone. Ids with no row are ignored. The removal is only staged,
            // and mapping rows are not touched here.
            var scheduleEntities = _context.PlaylistSchedules.Where(x => deletedScheduleIds.Contains(x.Id));
            _context.PlaylistSchedules.RemoveRange(scheduleEntities);
        }

        public void RemoveTemplate(long templateId, Guid ownerClientId)
        {
            var template = _context.ScheduleTemplates
                .SingleOrDefault(x => x.Id == templateId && x.OwnedByClientId == ownerClientId);
            // A missing or foreign template is ignored here, while UpdateTemplate throws in that
            // case.
            if (template != null)
            {
                _context.ScheduleTemplates.Remove(template);
            }
        }

        public void SetSchedulesToPlayer(Guid playerId, IReadOnlyCollection<DbPlaylistSchedule> schedules)
        {
            // Each schedule becomes a new player row with a fresh PlaylistID. Dates are cut to
            // midnight before ToTimeT, and times of day become whole seconds, e.g. 08:30 gives
            // 30600. The bool weekday array is packed into an int through BitArray.
            var playlistsToCreate = schedules.Select(x => new playlistext
            {
                BundleID = x.ForPlaylistId,
                End = x.DateEnd.Date.ToTimeT(),
                EndTimeS = (int) x.TimeEnd.TotalSeconds,
                Percent = x.Percent,
                PlayerID = playerId,
                PlaylistID = Guid.NewGuid(),
                Shuffle = x.Shuffle,
                Start = x.DateStart.Date.ToTimeT(),
                StartTimeS = (int) x.TimeStart.TotalSeconds,
                WeekDays = new BitArray(x.WeekDays).ToInt()
            });

            // The lazy Select is enumerated here, once. Nothing is saved.
            _context.playlistexts.AddRange(playlistsToCreate);
        }

        public void UpdateTemplate(long templateId, string name, Guid ownerClientId)
        {
            var template = _context.ScheduleTemplates
                .SingleOrDefault(x => x.Id == templateId && x.OwnedByClientId == ownerClientId);

            if (template == null)
            {
                throw new KeyNotFoundException($"Schedule template with id = {templateId} not found");
            }

            // The tracked entity is changed only when the name differs under an invariant
            // comparison, so an unchanged name leaves nothing to save.
            if (!template.Name.Equals(name, StringComparison.InvariantCulture))
            {
                template.Name = name;
            }
        }

        public void UpdateSchedules(IReadOnlyCollection<DbPlaylistSchedule> dbUpdatedSchedules)
        {
            foreach (var schedule in dbUpdatedSchedules)
            {
                // Runs one query per schedule. A schedule whose id and owner do not both match is
                // skipped without error. ForPlaylistId and ownership are never changed.
                var entity = _context.PlaylistSchedules.SingleOrDefault(x => x.Id == schedule.Id && x.OwnedByClientId == schedule.OwnedByClientId);
                if (entity != null)
                {
                    entity.DateEnd = schedule.DateEnd;
                    entity.DateStart = schedule.DateStart;
                    entity.Percent = schedule.Percent;
                    entity.Shuffle = schedule.Shuffle;
                    entity.TimeEnd = schedule.TimeEnd;
                    entity.TimeStart = schedule.TimeStart;
                    entity.WeekDaysStr = JsonConvert.SerializeObject(schedule.WeekDays);
                }
            }

        }

        private IReadOnlyCollection<PlaylistScheduleEntity> CreatePlaylistScheduleEntitites(
            IReadOnlyCollection<DbPlaylistSchedule> playlistSchedules)
        {
            // ToList fixes the instances, so the entities added are the same objects returned, and
            // they carry their ids after the save.
            var entities = playlistSchedules.Select(x => new PlaylistScheduleEntity
            {
                DateEnd = x.DateEnd,
                DateStart = x.DateStart,
                ForPlaylistId = x.ForPlaylistId,
                Id = x.Id,
                OwnedByClientId = x.OwnedByClientId,
                Percent = x.Percent,
                Shuffle = x.Shuffle,
                TimeEnd = x.TimeEnd,
                TimeStart = x.TimeStart,
                WeekDaysStr = JsonConvert.SerializeObject(x.WeekDays)
            }).ToList().AsReadOnly();

            _context.PlaylistSchedules.AddRange(entities);
            // SaveChanges writes everything pending in the shared context, not only these
            // schedules.
            _context.SaveChanges();
            return entities;
        }

        private void CreateScheduleTemplateMappings(long templateId, IReadOnlyCollection<long> playlistScheduleIds)
        {
            var maps = playlistScheduleIds.Select(x => new ScheduleTemplatePlaylistScheduleMap
            {
                PlaylistScheduleId = x,
                ScheduleTemplateId = templateId
            }).ToArray();

            _context.ScheduleTemplateMaps.AddRange(maps);
        }

        private long CreateTemplateEntity(DbScheduleTemplate template)
        {
            // The Id of the transfer object is not used; the stored key is read after saving. The
            // two timestamps come from separate UtcNow calls and may differ slightly.
            var entity = new ScheduleTemplateEntity
            {
                CopyrightTypeId = template.CopyrightTypeId,
                CreatedAtUtc = DateTime.UtcNow,
                UpdatedAtUtc = DateTime.UtcNow,
                CreatedByUserId = template.CreatedByUserId,
                OwnedByClientId = template.OwnedByClientId,
                Name = template.Name
            };

            _context.ScheduleTemplates.Add(entity);
            // This save is needed so that entity.Id holds the stored key before it is returned.
            _context.SaveChanges();

            return entity.Id;
        }
    }
}
