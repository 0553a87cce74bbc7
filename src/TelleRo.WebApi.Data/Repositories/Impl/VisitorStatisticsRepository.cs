/*
 * Builds visitor statistics reports for one client, optionally narrowed to one player, by joining
 * visitor_statistics rows to players and filtering them to a date range. Each public method first
 * passes its range through AdjustDates and turns the bounds into numbers comparable with the
 * TimeFrom/TimeTo columns via ToTimeT. The time series goes through a private raw MySQL query that
 * groups by a from_unixtime format string and gender. The age reports use LINQ grouping: the
 * grouped query is run once to get a grand total, then run again per age band so each row's
 * percent is relative to that total.
 */
using TelleRo.Cms.Dto.Dal.VisitorStatistics;
using TelleRo.Cms.EF.Entities;
using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;

using TelleRo.Cms.Core.Extensions;

using MySql.Data.MySqlClient;
using AppContext = TelleRo.Cms.EF.Entities.AppContext;

namespace TelleRo.WebApi.Data.Repositories.Impl {
	public class VisitorStatisticsRepository : IVisitorStatisticsRepository {
		/// <summary>
		/// Inclusive age bands: 0–12, 13–18, 19–50 and 51–1000; they meet without integer gaps, so
		/// only ages below 0 or above 1000 land in no band.
		/// </summary>
		private const int CHILDREN_MAX_AGE = 12;
		private const int CHILDREN_MIN_AGE = 0;
		private const int ELDERS_MAX_AGE = 1000;
		private const int ELDERS_MIN_AGE = 51;
		private const int MIDAGE_MAX_AGE = 50;
		private const int MIDAGE_MIN_AGE = 19;
		private const int TEEN_MAX_AGE = 18;
		private const int TEEN_MIN_AGE = 13;
		private readonly AppContext _context;
		private readonly ILogger<VisitorStatisticsRepository> _logger;

		public VisitorStatisticsRepository(IUnitOfWork uow, ILogger<VisitorStatisticsRepository> logger) {
			// The unit of work must really be an AppContext; a null or any other implementation
			// both end in ArgumentNullException.
			_context = (uow as AppContext) ?? throw new ArgumentNullException(nameof(uow));
			_logger = logger;
		}

		public async Task<DbVisitorStatisticsByGendersAndDate> GetClientGenreVisitorStatisticsByDateRangeAsync(Guid clientId,
			DateTime dateFrom, DateTime dateTo, Guid? playerId, DbVisitorStatisticsByDateGroupBy groupBy = DbVisitorStatisticsByDateGroupBy.Hours) {
			IReadOnlyCollection<DbVisitorStatisticsByDateQuery> visitorStatisticsByGender;
			// Minutes per time bucket; Time is rounded down to 60 * dateMultiplier seconds, so
			// every grouping except Minutes reports hour-aligned times.
			var dateMultiplier = 60;

			// The format string decides which TimeTo values fall into one group, since rows with
			// the same formatted timestamp are counted together.
			switch (groupBy) {
				case DbVisitorStatisticsByDateGroupBy.Minutes:
					dateMultiplier = 1;
					visitorStatisticsByGender = await GetClientGenderVisitorStatisticsByDateRangeAsync(clientId, dateFrom, dateTo, playerId,
						"%Y%m%d%H%i", dateMultiplier);
					break;
				case DbVisitorStatisticsByDateGroupBy.Hours:
					visitorStatisticsByGender = await GetClientGenderVisitorStatisticsByDateRangeAsync(clientId, dateFrom, dateTo, playerId,
						"%Y%m%d%H", dateMultiplier);
					break;
				case DbVisitorStatisticsByDateGroupBy.Days:
					visitorStatisticsByGender = await GetClientGenderVisitorStatisticsByDateRangeAsync(clientId, dateFrom, dateTo, playerId,
						"%Y%c%d", dateMultiplier);
					break;
				case DbVisitorStatisticsByDateGroupBy.Months:
					visitorStatisticsByGender = await GetClientGenderVisitorStatisticsByDateRangeAsync(clientId, dateFrom, dateTo, playerId,
						"%Y%c", dateMultiplier);
					break;
				case DbVisitorStatisticsByDateGroupBy.Years:
					visitorStatisticsByGender = await GetClientGenderVisitorStatisticsByDateRangeAsync(clientId, dateFrom, dateTo, playerId,
						"%Y", dateMultiplier);
					break;
				default:
					// Any enum value outside these five cases throws NotSupportedException.
					throw new NotSupportedException();
			}

			// Gender 0 rows become Female (flag false) and 1 rows Male (flag true), keyed by
			// bucket Time; other gender values appear in neither dictionary but still shape
			// Boundaries, and a repeated Time within one gender makes ToDictionary throw.
			return new DbVisitorStatisticsByGendersAndDate {
				Female = visitorStatisticsByGender.Where(vlg => vlg.Gender == 0)
					.ToDictionary(x => x.Time,
						x => new DbCountWithGender {
							Count = x.Count,
							Gender = x.Gender != 0
						}),
				Male = visitorStatisticsByGender.Where(vlg => vlg.Gender == 1)
					.ToDictionary(x => x.Time,
						x => new DbCountWithGender {
							Count = x.Count,
							Gender = x.Gender != 0
						}),
				Boundaries = new DbVisitorStatisticsByGendersAndDateBoundaries {
					MaxCount = visitorStatisticsByGender.Any() ? visitorStatisticsByGender.Max(x => x.Count) : 0,
					MinDate = visitorStatisticsByGender.Any() ? visitorStatisticsByGender.Min(x => x.Time) : 0,
					MaxDate = visitorStatisticsByGender.Any() ? visitorStatisticsByGender.Max(x => x.Time) : 0,
					MinCount = visitorStatisticsByGender.Any() ? visitorStatisticsByGender.Min(x => x.Count) : 0
				}
			};
		}

		/// <summary>
		/// Returns eight lists, male and female per age band, each holding one entry per distinct
		/// age with its count and its share of all matching visitors.
		/// </summary>
		public async Task<DbVisitorStatisticsByAgeAndGender> GetClientVisitorStatisticsByAgeAndGenderAsync(Guid clientId, DateTime dateFrom,
			DateTime dateTo, Guid? playerId) {
			(dateFrom, dateTo) = AdjustDates(dateFrom, dateTo);

			// Both bounds are converted so they can be compared directly with the stored TimeFrom
			// and TimeTo values.
			var (timeTFrom, timeTTo) = (dateFrom.ToTimeT(), dateTo.ToTimeT());

			// Not executed yet; the two branches differ only in the extra PlayerID filter. A row
			// counts only if its whole TimeFrom–TimeTo span lies inside the range, and grouping by
			// (age, gender) gives one row per pair.
			var query = !playerId.HasValue
				? _context.VisitorStatistics.Join(_context.players, l => l.PlayerId, p => p.PlayerID, (l, p) => new { l, p }).Where(x =>
					x.p.ClientID == clientId && x.l.TimeFrom >= timeTFrom && x.l.TimeTo <= timeTTo).GroupBy(h => new {
					age = (int)h.l.Age,
					gender = h.l.Gender
				}).Select(lGroup => new {
					lGroup.Key.gender,
					lGroup.Key.age,
					count = lGroup.Count()
				})
				: _context.VisitorStatistics.Join(_context.players, l => l.PlayerId, p => p.PlayerID, (l, p) => new { l, p })
					.Where(x => x.p.PlayerID == playerId.Value && x.p.ClientID == clientId && x.l.TimeFrom >= timeTFrom &&
								x.l.TimeTo <= timeTTo).GroupBy(h => new {
						age = (int)h.l.Age,
						gender = h.l.Gender
					}).Select(lGroup => new {
						lGroup.Key.gender,
						lGroup.Key.age,
						count = lGroup.Count()
					});
			// First execution, done only to learn the grand total across every age and gender.
			var groupCounts = await query.ToListAsync();
			var groupCountsReadOnly = groupCounts.AsReadOnly();
			// With no rows the total is 0; the band queries below then also return nothing, so
			// their lists come back empty.
			var total = groupCountsReadOnly.Any() ? groupCountsReadOnly.Sum(x => x.count) : 0;

			// Each band composes a further filter on the same grouped query and runs it as a
			// separate database round trip; gender true is taken as male. Example: 30 visitors of
			// age 10 out of a total of 120 give CountPercent 25.
			var malesChildren = await query
				.Where(vlg => vlg.gender && (vlg.age >= CHILDREN_MIN_AGE && vlg.age <= CHILDREN_MAX_AGE))
				.Select(x => new DbCountWithAge {
					Age = x.age, CountPercent = (double)x.count / total * 100, Count = x.count
				}).ToListAsync();
			var malesChildrenReadOnly = malesChildren.AsReadOnly();

			var malesTeens = await query
				.Where(vlg => vlg.gender && (vlg.age >= TEEN_MIN_AGE && vlg.age <= TEEN_MAX_AGE)).Select(x => new DbCountWithAge {
					Age = x.age, CountPercent = (double)x.count / total * 100, Count = x.count
				}).ToListAsync();
			var malesTeensReadOnly = malesTeens.AsReadOnly();

			var malesMiddleAge = await query
				.Where(vlg => vlg.gender && (vlg.age >= MIDAGE_MIN_AGE && vlg.age <= MIDAGE_MAX_AGE)).Select(x => new DbCountWithAge {
					Age = x.age, CountPercent = (double)x.count / total * 100, Count = x.count
				}).ToListAsync();
			var malesMiddleAgeReadOnly = malesMiddleAge.AsReadOnly();

			var malesElders = await query
				.Where(vlg => vlg.gender && (vlg.age >= ELDERS_MIN_AGE && vlg.age <= ELDERS_MAX_AGE)).Select(x => new DbCountWithAge {
					Age = x.age, CountPercent = (double)x.count / total * 100, Count = x.count
				}).ToListAsync();
			var malesEldersReadOnly = malesElders.AsReadOnly();

			// Same bands for gender false, treated as female; percents share the one total, so all
			// eight lists together add up to 100 when data exists.
			var femalesChildren = await query
				.Where(vlg => !vlg.gender && (vlg.age >= CHILDREN_MIN_AGE && vlg.age <= CHILDREN_MAX_AGE)).Select(x => new DbCountWithAge {
					Age = x.age, CountPercent = (double)x.count / total * 100, Count = x.count
				}).ToListAsync();
			var femalesChildrenReadOnly = femalesChildren.AsReadOnly();

			var femalesTeens = await query
				.Where(vlg => !vlg.gender && (vlg.age >= TEEN_MIN_AGE && vlg.age <= TEEN_MAX_AGE)).Select(x => new DbCountWithAge {
					Age = x.age, CountPercent = (double)x.count / total * 100, Count = x.count
				}).ToListAsync();
			var femalesTeensReadOnly = femalesTeens.AsReadOnly();

			var femalesMiddleAge = await query
				.Where(vlg => !vlg.gender && (vlg.age >= MIDAGE_MIN_AGE && vlg.age <= MIDAGE_MAX_AGE)).Select(x => new DbCountWithAge {
					Age = x.age, CountPercent = (double)x.count / total * 100, Count = x.count
				}).ToListAsync();
			var femalesMiddleAgeReadOnly = femalesMiddleAge.AsReadOnly();

			var femalesElders = await query
				.Where(vlg => !vlg.gender && (vlg.age >= ELDERS_MIN_AGE && vlg.age <= ELDERS_MAX_AGE)).Select(x => new DbCountWithAge {
					Age = x.age, CountPercent = (double)x.count / total * 100, Count = x.count
				}).ToListAsync();
			var femalesEldersReadOnly = femalesElders.AsReadOnly();

			return new DbVisitorStatisticsByAgeAndGender {
				FemaleChildren = femalesChildrenReadOnly,
				FemaleElders = femalesEldersReadOnly,
				FemaleMiddleAge = femalesMiddleAgeReadOnly,
				FemaleTeens = femalesTeensReadOnly,
				MaleChildren = malesChildrenReadOnly,
				MaleElders = malesEldersReadOnly,
				MaleMiddleAge = malesMiddleAgeReadOnly,
				MaleTeens = malesTeensReadOnly
			};
		}

		/// <summary>
		/// Same flow as the age-and-gender report but grouped by age only, so each age appears once
		/// with both genders counted together.
		/// </summary>
		public async Task<DbVisitorStatisticsByAge> GetClientVisitorStatisticsByAgeAsync(Guid clientId, DateTime dateFrom, DateTime dateTo,
			Guid? playerId) {
			(dateFrom, dateTo) = AdjustDates(dateFrom, dateTo);

			var (timeTFrom, timeTTo) = (dateFrom.ToTimeT(), dateTo.ToTimeT());

			var query = !playerId.HasValue
				? _context.VisitorStatistics.Join(_context.players, l => l.PlayerId, p => p.PlayerID, (l, p) => new { l, p }).Where(x =>
					x.p.ClientID == clientId && x.l.TimeFrom >= timeTFrom && x.l.TimeTo <= timeTTo).GroupBy(h => new {
					age = (int)h.l.Age
				}).Select(lGroup => new {
					lGroup.Key.age,
					count = lGroup.Count()
				})
				: _context.VisitorStatistics.Join(_context.players, l => l.PlayerId, p => p.PlayerID, (l, p) => new { l, p })
					.Where(x => x.p.PlayerID == playerId.Value && x.p.ClientID == clientId && x.l.TimeFrom >= timeTFrom &&
								x.l.TimeTo <= timeTTo).GroupBy(h => new {
						age = (int)h.l.Age
					}).Select(lGroup => new {
						lGroup.Key.age,
						count = lGroup.Count()
					});
			var groupCounts = await query.ToListAsync();
			var groupCountsReadOnly = groupCounts.AsReadOnly();
			var total = groupCountsReadOnly.Any() ? groupCountsReadOnly.Sum(x => x.count) : 0;

			// Percent example: 45 visitors of age 8 with a total of 300 give CountPercent 15.
			var children = await query.Where(vlg => (vlg.age >= CHILDREN_MIN_AGE && vlg.age <= CHILDREN_MAX_AGE)).Select(x => new DbCountWithAge {
				Age = x.age, CountPercent = (double)x.count / total * 100, Count = x.count
			}).ToListAsync();
			var childrenReadOnly = children.AsReadOnly();

			var teens = await query.Where(vlg => (vlg.age >= TEEN_MIN_AGE && vlg.age <= TEEN_MAX_AGE)).Select(x => new DbCountWithAge {
				Age = x.age, CountPercent = (double)x.count / total * 100, Count = x.count
			}).ToListAsync();
			var teensReadOnly = teens.AsReadOnly();

			var middleAge = await query.Where(vlg => (vlg.age >= MIDAGE_MIN_AGE && vlg.age <= MIDAGE_MAX_AGE)).Select(x => new DbCountWithAge {
				Age = x.age, CountPercent = (double)x.count / total * 100, Count = x.count
			}).ToListAsync();
			var middleAgeReadOnly = middleAge.AsReadOnly();

			var elders = await query.Where(vlg => (vlg.age >= ELDERS_MIN_AGE && vlg.age <= ELDERS_MAX_AGE)).Select(x => new DbCountWithAge {
				Age = x.age, CountPercent = (double)x.count / total * 100, Count = x.count
			}).ToListAsync();
			var eldersReadOnly = elders.AsReadOnly();

			// Ages outside every band are counted in the total but listed nowhere, so the four
			// lists can sum to under 100 percent.
			return new DbVisitorStatisticsByAge {
				Children = childrenReadOnly, Teens = teensReadOnly, MiddleAge = middleAgeReadOnly, Elders = eldersReadOnly
			};
		}

		/// <summary>
		/// Expands a range to whole days: the start drops to midnight and the end moves to 23:59:59
		/// of its own day.
		/// </summary>
		private static (DateTime dateFrom, DateTime dateTo) AdjustDates(DateTime dateFrom, DateTime dateTo) {
			// For a single-day range the end is also shifted by the machine's UTC offset at the
			// current moment, not the offset of the requested day. Example: with an offset of
			// +02:00 the end becomes 21:59:59; with −05:00 it becomes 04:59:59 on the next day.
			if (dateFrom.Date == dateTo.Date) {
				dateFrom = dateFrom.Date;
				dateTo = new DateTime(dateTo.Year, dateTo.Month, dateTo.Day, 23, 59, 59).Subtract(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now));
			}
			else {
				dateFrom = dateFrom.Date;
				dateTo = new DateTime(dateTo.Year, dateTo.Month, dateTo.Day, 23, 59, 59);
			}

			return (dateFrom, dateTo);
		}

		/// <summary>
		/// The format string and multiplier reach this method only from the fixed values in the
		/// switch above, and both are placed straight into the SQL text.
		/// </summary>
		private async Task<IReadOnlyCollection<DbVisitorStatisticsByDateQuery>> GetClientGenderVisitorStatisticsByDateRangeAsync(Guid clientId,
			DateTime dateFrom, DateTime dateTo, Guid? playerId, string mysqlDateFormatStr, int dateMultiplier) {
			(dateFrom, dateTo) = AdjustDates(dateFrom, dateTo);

			var (timeTFrom, timeTTo) = (dateFrom.ToTimeT(), dateTo.ToTimeT());

			// Rows are filtered by TimeTo alone, inclusive at both ends, unlike the age reports,
			// which also check TimeFrom. Time is the group's latest TimeTo rounded down; for
			// example 1000000 with multiplier 60 gives 1000000 − (1000000 mod 3600) = 997200.
			var query = playerId.HasValue
				? $@"select (MAX(vs.TimeTo) - (MAX(vs.TimeTo) mod (60 * {dateMultiplier}))) as Time, vs.Gender as Gender, count(*) as Count
                from visitor_statistics vs
                join players p on vs.PlayerId = p.PlayerID
                where p.PlayerID = @playerId
                and p.ClientId = @clientId
                and vs.TimeTo between @timeFrom and @timeTo
                group by from_unixtime(vs.TimeTo, '{mysqlDateFormatStr}'), vs.Gender
                order by Time"
				: $@"select (MAX(vs.TimeTo) - (MAX(vs.TimeTo) mod (60 * {dateMultiplier}))) as Time, vs.Gender as Gender, count(*) as Count
                from visitor_statistics vs
                join players p on vs.PlayerId = p.PlayerID
                where p.ClientId = @clientId
                and vs.TimeTo between @timeFrom and @timeTo
                group by from_unixtime(vs.TimeTo, '{mysqlDateFormatStr}'), vs.Gender
                order by Time";

			ReadOnlyCollection<DbVisitorStatisticsByDateQuery> result;

			// The parameter list must match the chosen SQL text: four parameters with playerId,
			// three without. Result columns Time, Gender and Count are mapped by name onto
			// DbVisitorStatisticsByDateQuery.
			if (playerId.HasValue) {
				result = (await _context.Database.SqlQuery<DbVisitorStatisticsByDateQuery>(query, new MySqlParameter("playerId", playerId.Value),
						new MySqlParameter("clientId", clientId), new MySqlParameter("timeFrom", timeTFrom), new MySqlParameter("timeTo", timeTTo))
					.ToListAsync()).AsReadOnly();
			}
			else {
				result = (await _context.Database.SqlQuery<DbVisitorStatisticsByDateQuery>(query, new MySqlParameter("clientId", clientId),
						new MySqlParameter("timeFrom", timeTFrom), new MySqlParameter("timeTo", timeTTo))
					.ToListAsync()).AsReadOnly();
			}

			// An empty result is an empty collection, which the caller turns into empty
			// dictionaries and zero boundaries.
			return result;
		}
	}
}
