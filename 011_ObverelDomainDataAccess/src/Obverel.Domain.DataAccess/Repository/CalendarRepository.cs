/*
 * Reads calendar data through Dapper on the injected connection. One method asks two stored
 * procedures in turn whether a user has reminders at a given time. The other loads an event's id
 * and title by key.
 */
using Dapper;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess.Repository
{
    public class CalendarRepository : DapperRepository, ICalendarRepository
    {
        public CalendarRepository(IDbConnection connection, ILogger<CalendarRepository> logger) : base(connection, logger) { }

        public async Task<bool> DoesUserHaveAnyReminders(string userId, DateTime date)
        {
            // The second procedure runs only when this one returns false, so a true result here
            // ends the check after one round trip.
            var hasReminders = await _connection.ExecuteScalarAsync<bool>("sp_deadlineevent_reminderssel"
                , new { currentUserID = userId, nowTime = date }, commandType: CommandType.StoredProcedure);
            if (hasReminders == false)
            {
                hasReminders = await _connection.ExecuteScalarAsync<bool>("sp_invdeadlineevent_reminderssel"
                    , new { currentUserID = userId, nowTime = date }, commandType: CommandType.StoredProcedure);
            }
            return hasReminders;
        }

        public async Task<CalendarEvent?> GetEventById(int id)
        {
            // Non-positive ids return null without querying; a missing row also yields null
            // through QueryFirstOrDefaultAsync.
            if (id <= 0)
            {
                return null;
            }
            var query = @"
                    SELECT EventId AS Id, EventTitle AS Title
                        FROM CalEvents
                        WHERE EventId = @id
                ";

            return await _connection.QueryFirstOrDefaultAsync<CalendarEvent>(
                query,
                new { id = id }
            );
        }
    }
}
