/*
 * Declares synchronous storage operations for schedule templates and their playlist schedules.
 * Template reads, renaming and removal take the owner client id together with the template id.
 * Schedule creation, update and removal take collections of DbPlaylistSchedule objects or ids.
 */
using TelleRo.Dto.Dal.ScheduleTemplates;
using System;
using System.Collections.Generic;

namespace TelleRo.WebApi.Data.Repositories.ScheduleTemplates
{
    public interface IScheduleTemplateRepository
    {
        void CreateSchedulesAndAddToTemplate(long templateId, IReadOnlyCollection<DbPlaylistSchedule> dbNewSchedules);

        long CreateTemplate(DbScheduleTemplate template);

        IReadOnlyCollection<DbScheduleTemplate> GetClientScheduleTemplates(Guid ownerClientId);

        DbScheduleTemplate GetTemplateById(
            long templateId,
            Guid ownerClientId);

        IReadOnlyCollection<DbPlaylistSchedule> GetTemplateSchedules(
            long templateId,
            Guid ownerClientId);

        void RemoveSchedulesById(
            IReadOnlyCollection<long> deletedScheduleIds);

        void RemoveTemplate(
            long templateId,
            Guid ownerClientId);

        /// <summary>
        /// Unlike the template members, this takes a player id and no template id or owner client
        /// id.
        /// </summary>
        void SetSchedulesToPlayer(        
            Guid playerId,
            IReadOnlyCollection<DbPlaylistSchedule> schedules);

        void UpdateSchedules(
            IReadOnlyCollection<DbPlaylistSchedule> dbUpdatedSchedules);

        void UpdateTemplate(
            long  templateId,
            string name,
            Guid ownerClientId);
    }
}
