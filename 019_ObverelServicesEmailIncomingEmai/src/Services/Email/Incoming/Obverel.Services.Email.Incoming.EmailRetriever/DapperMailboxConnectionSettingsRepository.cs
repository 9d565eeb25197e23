/*
 * Reads the retrieval settings of every mailbox row in IEM_MailboxParameters and returns them as
 * MailServerRetrievalSettings objects. A SqlKata query lists the columns and renames several with
 * AS, because Dapper fills properties by matching column names. The query is then compiled to SQL
 * text and run by Dapper on the injected connection.
 */
using Dapper;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Services.Email.Common.Models;
using Microsoft.Extensions.Logging;
using SqlKata;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.EmailRetriever
{
    public class DapperMailboxConnectionSettingsRepository : DapperRepository, IMailboxConnectionSettingsRepository
    {
        public DapperMailboxConnectionSettingsRepository(IDbConnection connection, ILogger<DapperMailboxConnectionSettingsRepository> logger) : base(connection, logger) { }

        public async Task<IEnumerable<MailServerRetrievalSettings>> GetAllMailboxes()
        {
            // There is no Where clause, so inactive mailboxes come back too, with the Inactive
            // column selected for the caller to check.
            var query = new Query("IEM_MailboxParameters")
                .Select(
                "MailBoxId", "MailServer", "UseSSL", "UserId", "PasswordID", "ServerType", "Inactive",
                    "LoopCount AS LoopViolationCount",
                    "LoopMinutes AS LoopViolationTimeInMinutes",
                    "DeleteMail AS DeleteAfterProcessing",
                    "DomainAddress", "ExchangeVersion",
                    "ExchangeDiscoveryUrl", "IsExchangeAutoDiscoveryEnabled",
                    "NotifyUser", "DefaultAssignedTo AS AssignTo", "MailSenderIdentifierType",
                    "TemplateUser AS UserTemplate", "DateMigratedToPop",
                    "OAuthProviderId", "Office365ApplicationId",
                    "TreatToAddressAsCc AS TreatToAddressAsCc",
                    "ReturnAddress"
                )
                .SelectRaw("CONVERT(INT, SSLPort) As SSLPort")
                .SelectRaw("CONVERT(INT, AttachmentsMaxSize) As MaxAttachmentSize");

            // Only the compiled SQL text is passed on, with no parameters. That works because this
            // query binds no values.
            SqlResult sqlResult = Compile(query);
            return await _connection.QueryAsync<MailServerRetrievalSettings>(sqlResult.Sql);
        }
    }
}
