/*
 * Triggers database-side issue emails by calling stored procedures on the shared connection. Each
 * method returns Dapper's task directly without awaiting it, so connection or procedure errors
 * surface when the caller awaits. In SendSubmitIssueNotification, the procedure parameter names
 * come from the request's property names, so renaming one of those properties renames the
 * parameter.
 */
using Obverel.Domain.Models.Issue;
using Obverel.Domain.DataAccess.Repository.Notifications.Interfaces;
using Microsoft.Extensions.Logging;
using System.Data;
using Dapper;

namespace Obverel.Domain.DataAccess.Repository.Notifications;

public class IssueNotificationRepository(IDbConnection connection, ILogger<DapperRepository> logger)
    : DapperRepository(connection, logger), IIssueNotificationRepository
{
    public Task SendSubmitIssueNotification(SubmitIssueNotificationRequest request, CancellationToken cancellationToken)
        => _connection.ExecuteAsync(new CommandDefinition(
            commandText: "sp_IssuesSubmitEmail_gen",
            parameters: new
            {
                request.IssueIid,
                request.UserId,
                request.EnteredByUser,
                request.AssignedToUser,
                request.NextActionByUser,
                request.IsRecurringIssue
            },
            commandType: CommandType.StoredProcedure,
            flags: CommandFlags.Buffered,
            cancellationToken: cancellationToken));

    public Task SendLegacyNotification(LegacyIssueNotificationRequest request, CancellationToken cancellationToken)
    {
        // Only events found in LegacyIssueNotificationRequest.Events are sent. An unknown event
        // returns a completed task and never touches the database. A known event passes its mapped
        // name as eventName, not the raw request value.
        if (!LegacyIssueNotificationRequest.Events.TryGetValue(request.Event, out var eventName))
        {
            return Task.CompletedTask;
        }

        return _connection.ExecuteAsync(new CommandDefinition(
            commandText: "sp_EmailBuild_Format",
            parameters: new
            {
                initiatingUserId = request.InitiatingUserId,
                issueNumber = request.IssueNumber,
                eventName = eventName,
                noteId = request.NoteId,
                issuesTaskId = request.IssuesTaskId
            },
            commandType: CommandType.StoredProcedure,
            flags: CommandFlags.Buffered,
            cancellationToken: cancellationToken));
    }

    /// <summary>
    /// Runs sp_EmailSendHold with no parameters, so the call carries no issue or user context.
    /// </summary>
    public Task LegacyNotificationSendHold(CancellationToken cancellationToken)
        => _connection.ExecuteAsync(new CommandDefinition(
                commandText: "sp_EmailSendHold",
                commandType: CommandType.StoredProcedure,
                flags: CommandFlags.Buffered,
                cancellationToken: cancellationToken));
}
