/*
 * Writes one email notification as a new row in the EmailLogTemp table. It copies each field of
 * CreateEmailNotification into the column of the same name and runs the compiled insert on the
 * shared connection.
 */
using Obverel.Domain.DataAccess.Repository.Notifications.Interfaces;
using Obverel.Domain.Models.Email.Notification;
using Microsoft.Extensions.Logging;
using SqlKata;
using Dapper;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository.Notifications;

public class EmailNotificationRepository(IDbConnection connection, ILogger<EmailNotificationRepository> logger) : DapperRepository(connection, logger), IEmailNotificationRepository
{
    public async Task Create(CreateEmailNotification emailNotification)
    {
        const string emailLogTable = "EmailLogTemp";

        // returnId: true makes SqlKata add a select of the new row's identity after the INSERT, so
        // the statement runs through ExecuteScalarAsync<int> rather than ExecuteAsync.
        var queryDefinition = new Query(emailLogTable)
        .AsInsert(new
        {
            SendDate = emailNotification.SendDate,
            ToUserID = emailNotification.ToUserID,
            Email = emailNotification.Email,
            Subject = emailNotification.Subject,
            Body = emailNotification.Body,
            MailedDate = emailNotification.MailedDate,
            RC = emailNotification.RC,
            IssueNbr = emailNotification.IssueNbr,
            EmailProcessingSessionUid = emailNotification.EmailProcessingSessionUid
        },
        returnId: true);

        var sql = Compile(queryDefinition);

        await _connection.ExecuteScalarAsync<int>(sql.Sql, sql.NamedBindings);
    }
}
