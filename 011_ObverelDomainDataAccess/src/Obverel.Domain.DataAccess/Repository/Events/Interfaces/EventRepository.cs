/*
 * Writes and reads calendar events in CalEvents, their link tables CalEventIssues and
 * CalEventUsers, and the routing held in CalEventUnavailable. Each method builds a SqlKata query,
 * compiles it to SQL and parameters, and runs it through Dapper on the shared connection. Setting
 * an issue or user link first deletes that event's existing links of the same kind. DeleteEvent
 * removes the links and then the event inside one transaction, which it passes to the private
 * delete helpers; otherwise they run without one.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Models.Events;
using Microsoft.Extensions.Logging;
using SqlKata;
using SqlKata.Extensions;

namespace Obverel.Domain.DataAccess.Repository.Events.Interfaces;

public class EventRepository(IDbConnection connection, ILogger<DapperRepository> logger)
    : DapperRepository(connection, logger),  IEventRepository
{
    public Task<int> CreateEvent(string eventType,
        string subType,
        string title,
        string description,
        DateTime startDate,
        string note,
        int firstRemCount,
        string firstRemPeriod,
        string recurrence,
        bool emailNotification,
        string initiatingUser,
        CancellationToken cancellationToken)
    {
        // Columns not taken from the arguments get fixed values: zero duration, not all-day,
        // NoReminder and RemDismissed false, and AssignedTo 0. The initiating user goes into
        // RouteAssignmentTo.
        var query = new Query("CalEvents")
            .AsInsert(new
            {
                EventType = eventType,
                EventSubType = subType,
                Title = title,
                Description = description,
                StartDate = startDate,
                Note = note,
                FirstRemCount = firstRemCount,
                FirstRemPeriod = firstRemPeriod,
                Recurrence = recurrence,
                EmailNotification = emailNotification,
                DurationMinutes = 0,
                AllDayEvent = false,
                NoReminder = false,
                RemDismissed = false,
                AssignedTo = 0,
                RouteAssignmentTo = initiatingUser
            }, returnId: true);
        var (sql, parameters) = Compile(query);
        // With returnId: true the compiled insert also returns the new row's identity, which
        // ExecuteScalarAsync reads as the created event id.
        return _connection.ExecuteScalarAsync<int>(new CommandDefinition(sql, parameters, cancellationToken: cancellationToken));
    }

    public Task<string> GetOutOfOfficeAssignment(string assignedTo, CancellationToken cancellationToken)
    {
        // Only periods where the server's current time lies strictly between StartDate and
        // StartDate plus DurationMinutes count. For example, StartDate 09:00 with 60 minutes
        // matches only between 09:00 and 10:00, exclusive, and a duration of 0 never matches. The
        // raw time test is added only when the query is compiled for SQL Server.
        var query = new Query("CalEvents AS ce")
            .Join("CalEventUnavailable AS ceu", "ceu.EventID", "ce.EventId")
            .Select("ceu.RouteAssignmentTo")
            .Where("ceu.UnavailableUserID", assignedTo)
            .ForSqlServer(s =>
                s.WhereRaw("(GetDate() > ce.StartDate) AND (GetDate() < DateAdd(n, ce.DurationMinutes, ce.StartDate))"))
            .Limit(1);
        var (sql, parameters) = Compile(query);
        // Limit(1) keeps at most one row, so one RouteAssignmentTo is returned when periods
        // overlap, and null when none matches.
        return _connection.ExecuteScalarAsync<string>(new CommandDefinition(sql, parameters, cancellationToken: cancellationToken));
    }

    public async Task SetIssueEvent(int eventId, int issueNumber, CancellationToken cancellationToken)
    {
        // Deleting the event's issue rows first leaves the new row as its only link. The delete
        // and insert are separate commands with no transaction, so if the insert fails the event
        // is left with no issue link.
        await DeleteIssueEvent(eventId, cancellationToken);
        var query = new Query("CalEventIssues")
            .AsInsert(new
            {
                EventId = eventId,
                IssueNbr = issueNumber
            });
        var (sql, parameters) = Compile(query);
        await _connection.ExecuteAsync(new CommandDefinition(sql, parameters, cancellationToken: cancellationToken));
    }

    /// <summary>
    /// The optional transaction lets DeleteEvent enlist this delete, while SetIssueEvent runs it on
    /// its own.
    /// </summary>
    private Task DeleteIssueEvent(int eventId, CancellationToken cancellationToken, IDbTransaction? transaction = null)
    {
        var query = new Query("CalEventIssues")
            .Where("EventID", eventId)
            .AsDelete();
        var (sql, parameters) = Compile(query);
        
        return _connection.ExecuteAsync(new CommandDefinition(sql, parameters, transaction: transaction, cancellationToken: cancellationToken));
    } 

    public async Task SetUserEvent(int eventId, string userId, CancellationToken cancellationToken)
    {
        // As in SetIssueEvent, the event's existing user rows are replaced by the single new one,
        // in two separate commands.
        await DeleteUserEvent(eventId, cancellationToken);
        var query = new Query("CalEventUsers")
            .AsInsert(new
            {
                EventId = eventId,
                UserId = userId
            });
        var (sql, parameters) = Compile(query);
        await _connection.ExecuteAsync(new CommandDefinition(sql, parameters, cancellationToken: cancellationToken));
    }

    /// <summary>
    /// Matches only Deadline events whose EventSubType text equals the enum member's name. Limit(1)
    /// keeps QuerySingleOrDefaultAsync from throwing when several links exist, and no match gives
    /// null.
    /// </summary>
    public Task<int?> GetEventIdForIssue(int issueNumber, EventSubType eventSubType)
    {
        var query = Compile(new Query("CalEvents AS e")
            .Join("CalEventIssues AS ei", "ei.EventID", "e.EventID")
            .SelectRaw("ISNULL(e.EventID, 0) AS EventID")
            .Where("e.EventType", "Deadline")
            .Where("ei.IssueNbr", issueNumber)
            .Where("e.EventSubType", eventSubType.ToString())
            .Limit(1));
        
        return _connection.QuerySingleOrDefaultAsync<int?>(query.Sql, query.NamedBindings);
    }

    public async Task DeleteEvent(int eventId, CancellationToken cancellationToken)
    {
        // BeginTransaction needs an open connection, so the connection is opened before the
        // transaction starts.
        _connection.Open();
        using (var transaction = _connection.BeginTransaction())
        {
            try
            {
                // Link rows go before the CalEvents row, and all three deletes share the
                // transaction so they commit or roll back together.
                await DeleteIssueEvent(eventId, cancellationToken, transaction);
                await DeleteUserEvent(eventId, cancellationToken, transaction);
                await DeleteCalendarEvent(eventId, cancellationToken, transaction);
                transaction.Commit();
            }
            catch
            {
                // Any failure undoes the deletes already run, and the original exception is
                // rethrown.
                transaction.Rollback();
                throw;
            }
        }
    } 

    /// <summary>
    /// Removes every user link of the event; SetUserEvent calls it without a transaction and
    /// DeleteEvent with one.
    /// </summary>
    private Task DeleteUserEvent(int eventId, CancellationToken cancellationToken, IDbTransaction? transaction = null)
    {
        var query = new Query("CalEventUsers")
            .Where("EventID", eventId)
            .AsDelete();
        var (sql, parameters) = Compile(query);
        
        return _connection.ExecuteAsync(new CommandDefinition(sql, parameters, transaction: transaction, cancellationToken: cancellationToken));
    }

    /// <summary>
    /// Removes the event row itself; it is called only from DeleteEvent, after the link rows are
    /// deleted.
    /// </summary>
    private Task DeleteCalendarEvent(int eventId, CancellationToken cancellationToken, IDbTransaction? transaction = null)
    {
        var query = new Query("CalEvents")
            .Where("EventID", eventId)
            .AsDelete();
        var (sql, parameters) = Compile(query);
        return _connection.ExecuteAsync(new CommandDefinition(sql, parameters, transaction: transaction, cancellationToken: cancellationToken));
    }
}
