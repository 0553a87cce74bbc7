/*
 * Declares asynchronous visitor statistics queries for one client over a dateFrom to dateTo range,
 * each also taking a nullable player id and returning a DAL DTO broken down by gender and date, by
 * age, or by age and gender. Only the gender query takes a grouping option, which defaults to
 * Weekday.
 */
using TelleRo.Cms.Dto.Dal.VisitorStatistics;
using System;
using System.Threading.Tasks;

namespace TelleRo.WebApi.Data.Repositories
{
    public interface IVisitorStatisticsRepository
    {
        Task<DbVisitorStatisticsByGendersAndDate> GetClientGenreVisitorStatisticsByDateRangeAsync(
            Guid clientId, 
            DateTime dateFrom, 
            DateTime dateTo, 
            Guid? playerId,
            DbVisitorStatisticsByDateGroupBy groupBy = DbVisitorStatisticsByDateGroupBy.Weekday);

        Task<DbVisitorStatisticsByAge> GetClientVisitorStatisticsByAgeAsync(
            Guid clientId,
            DateTime dateFrom,
            DateTime dateTo,
            Guid? playerId);

        Task<DbVisitorStatisticsByAgeAndGender> GetClientVisitorStatisticsByAgeAndGenderAsync(
            Guid clientId,
            DateTime dateFrom,
            DateTime dateTo,
            Guid? playerId);
    }
}
