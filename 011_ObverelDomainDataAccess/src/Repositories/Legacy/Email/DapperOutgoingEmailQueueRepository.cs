/*
 * Queues outgoing email and builds it, either by inserting rows through SqlKata-compiled
 * statements or by calling stored procedures on the injected connection. The insert methods
 * compile a SqlKata query with the inherited Compile and pass its SQL and named bindings to
 * Dapper. The submitter-notification check reads one flag from JSON metadata through the inherited
 * ExecuteScalar helper. The build methods hand the issue number and event name to
 * sp_EmailBuild_Format or sp_IssuesTasks_Notify.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Legacy.Email
{
    public class DapperOutgoingEmailQueueRepository : DapperRepository, IOutgoingEmailQueueRepository
    {
        public DapperOutgoingEmailQueueRepository(IDbConnection connection, ILogger<DapperOutgoingEmailQueueRepository> logger) : base(connection, logger)
        {
        }

        public async Task AddQueueNotification(string toUserId, string email, string subject, string message)
        {
            var sqlstring = Compile(new SqlKata.Query("EmailLogTemp")
                .AsInsert(new { ToUserId = toUserId, ToEmail = email, Subject = subject, Message = message }));

            await _connection.ExecuteAsync(sqlstring.Sql, sqlstring.NamedBindings);
        }

        public async Task InsertReturnAddresses(int mailboxID, int issueNbr)
        {
            var sqlstring = Compile(new SqlKata.Query("IEM_IssueReturnAddress")
                .AsInsert(new { MailboxID = mailboxID, IssueNbr = issueNbr }));

            await _connection.ExecuteAsync(sqlstring.Sql, sqlstring.NamedBindings);
        }

        public async Task<bool> IsNotifySubmitterEnabled()
        {
            var sqlstring = Compile(
                new SqlKata.Query("SubscriptionDefaults AS sd")
                    .SelectRaw("CONVERT(BIT, ISNULL(JSON_VALUE([sd].[Metadata], '$.Email.Submit'), 0)) [SubmitEmail]")
                    .Where("sd.Type", "Submitter")
                );

            return await ExecuteScalar<bool>(sqlstring.Sql, sqlstring.NamedBindings);
        }

        public async Task BuildEmailForNewIssue(string userID, int issueNbr, string emailEvent)
        {
            await _connection.ExecuteAsync(@"EXEC sp_EmailBuild_Format @userID, @issueNbr, @emailEvent", new { userID, issueNbr, emailEvent });
        }

        public async Task BuildEmailForIssueUpdate(string userID, int issueNbr, string emailEvent, int noteId)
        {
            // Same procedure as BuildEmailForNewIssue, with noteId as a fourth positional
            // argument; the new-issue call passes only three.
            await _connection.ExecuteAsync(@"EXEC sp_EmailBuild_Format @userID, @issueNbr, @emailEvent, @noteId", new { userID, issueNbr, emailEvent, noteId });
        }

        public async Task BuildEmailForIssueTasks(string userID, int issueNbr)
        {
            // Snapshots the currently available tasks as an XML document. COALESCE falls back to
            // an empty <Tasks/> element when the function returns no rows.
            var before = _connection.QueryFirstOrDefault<string>(@"SELECT COALESCE((SELECT [IssuesTasksID], [AssignedToIid], [IsTaskAvailable] FROM [dbo].[fnAvailableIssueTasks](@issueNbr, 0, 0) FOR XML PATH('Task'), ROOT('Tasks')), CONVERT(XML, '<Tasks/>')) [Tasks]", new { issueNbr });
            // The before-set is always the empty <Tasks/> document and the after-set is the
            // current snapshot. The procedure therefore sees every available task as newly
            // present.
            await _connection.QueryAsync(@"EXEC sp_IssuesTasks_Notify @userID, @issueNbr, @tasksBefore, @tasksAfter", new { userID, issueNbr, tasksBefore = "<Tasks/>", tasksAfter = before });
        }
    }
}
