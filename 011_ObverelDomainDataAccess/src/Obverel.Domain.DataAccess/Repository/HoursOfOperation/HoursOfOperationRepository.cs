/*
 * Loads working-hours settings and holiday dates from two lookup tables. GetHoursOfOperation reads
 * every row of a type/value parameter table into a private row class, then picks values out of it
 * by type name. GetHolidays returns every stored off-date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.Models.HoursOfOperations;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.DataAccess.Repository.HoursOfOperation
{
    public class HoursOfOperationRepository(IDbConnection connection, ILogger<HoursOfOperationRepository> logger) : DapperRepository(connection, logger), IHoursOfOperationRepository
    {
        /// <summary>
        /// For WorkdayBegins and WorkdayEnds, the first row whose type matches, ignoring case,
        /// wins, and the value is null if there is none. Each NonWorkDay row becomes one DayOfWeek,
        /// for example a value of "Saturday" becomes DayOfWeek.Saturday.
        /// </summary>
        public async Task<ViewHoursOfOperation> GetHoursOfOperation()
        {
            var (sql, namedBindings) = Compile(
                new SqlKata.Query("HrsOfOperationParameters")
                    .Select("ParameterType", "parameterValue"));
            // ToList materializes the rows once, so the three lookups below scan memory rather
            // than the database.
            var hoursOfOperationParameters = (await _connection.QueryAsync<HoursOfOperationParameters>(sql, namedBindings)).ToList();

            return new ViewHoursOfOperation
            {
                WorkdayBegins = hoursOfOperationParameters.FirstOrDefault(p => p.ParameterType.Equals("WorkdayBegins", StringComparison.InvariantCultureIgnoreCase))?.ParameterValue,
                WorkdayEnds = hoursOfOperationParameters.FirstOrDefault(p => p.ParameterType.Equals("WorkdayEnds", StringComparison.InvariantCultureIgnoreCase))?.ParameterValue,
                NonWorkingDays = hoursOfOperationParameters
                    .Where(p => p.ParameterType.Equals("NonWorkDay", StringComparison.InvariantCultureIgnoreCase))
                    .Select(p => (DayOfWeek)Enum.Parse(typeof(DayOfWeek), p.ParameterValue)),
            };
        }

        /// <summary>
        /// Returns all rows of the off-date table with no filtering or ordering applied.
        /// </summary>
        public async Task<IList<DateTime>> GetHolidays()
        {
            var (sql, namedBindings) = Compile(
                new SqlKata.Query("HrsOfOperationOffDates")
                    .Select("OffDate"));

            return (await _connection.QueryAsync<DateTime>(sql, namedBindings)).ToList();
        }

        /// <summary>
        /// Dapper matches columns to these properties ignoring case, so the selected column
        /// "parameterValue" still fills ParameterValue.
        /// </summary>
        private class HoursOfOperationParameters
        {
            public string ParameterType { get; set; }
            public string ParameterValue { get; set; }
        }
    }
}
