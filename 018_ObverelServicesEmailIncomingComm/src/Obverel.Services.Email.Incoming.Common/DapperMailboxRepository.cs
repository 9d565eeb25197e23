/*
 * Loads per-mailbox settings from IEM_MailboxParameters through Dapper. Each query runs inside
 * PerformActionOnOpenConnection, so the shared connection is opened and closed only when it was
 * not already open. GetMailboxSettingsById returns the full MailboxSettings for a mailbox id, and
 * GetNotifyUserForMailbox returns only its NotifyUser column. Both return null when no row has
 * that MailboxID.
 */
using System.Data;
using System.Threading.Tasks;
using Dapper;
using Obverel.Services.Email.Common.ExtensionMethods;
using Microsoft.Extensions.Logging;

using SqlKata;
using SqlKata.Compilers;

namespace Obverel.Services.Email.Incoming.Common
{
    public class DapperMailboxRepository : DapperBase, IMailboxRepository
    {
        
        public DapperMailboxRepository(IDbConnection connection, ILogger<DapperMailboxRepository> logger) 
            : base(connection, logger)
        {
            Logger.LogEntry();

            Logger.LogExit();
        }

        /// <summary>
        /// Runs as one batch. The first statement reads the global UseEmail parameter into a
        /// variable, so ShouldIncludeCcUsersOnDistributionList is 1 only when outgoing email is on
        /// and the mailbox has AddCCList = 1. For example, UseEmail 'False' forces it to 0 whatever
        /// AddCCList holds. If no UseEmail row exists, the variable stays NULL and the CASE also
        /// yields 0. The aliases name the MailboxSettings members the columns fill.
        /// </summary>
        const string _sqlToQueryMailboxSettingsById = @"
            DECLARE @IsOutgoingEmailEnabled bit;
            SELECT @IsOutgoingEmailEnabled = CASE WHEN ParameterValue = 'True' THEN 1 ELSE 0 END FROM Parameters WHERE Parameter = 'UseEmail';
            SELECT DefaultQuickPickId,
                   DefaultClass AS DefaultClassId,
                   SetQuickPickFromSubject AS ShouldMatchQuickPickNameByExactSubject,
                   SetQuickPickFromSubjectLike AS ShouldMatchQuickPickNameContainedAsWholeWordInSubject,
                   SubmitAs AS SubmitAsUserId,
                   TemplateUser AS CreateUserFromTemplateId,
                   DefaultOrg AS DefaultOrganizationId,
                   DefaultLocation AS DefaultLocationId,
                   DefaultAssignedTo AS DefaultAssignedToId,
                   existingUsersOnly,
                   UserId AS UserName,
                   DefaultIssueType AS DefaultIssueTypeId,
                   SetIssueTypeFromSubject AS ShouldMatchIssueTypeByExactSubject,
                   SetIssueTypeFromSubjectLike AS ShouldMatchIssueTypeByContainedInSubject,
                   CAST(CASE WHEN @IsOutgoingEmailEnabled = 1 AND AddCCList = 1 THEN 1 ELSE 0 END AS BIT) AS ShouldIncludeCcUsersOnDistributionList,
                   EmailCredentials AS ShouldSendUserCredentials,
                   ReOpenOnNote,
                   NotifyUser AS NotifyOnErrorUser,
                   CCUserMappingType,
                   CCTemplateUser as CcTemplateUserId,
                   CCDefaultLocation as CcDefaultLocationId,
                   CCDefaultOrganization as CcDefaultOrganizationId,
                   CCSendNewUserEmail as shouldsendNewCcUsersEmail,
                   CCDetermineOrganizationFromDomain AS ccDetermineDomain,
                   DetermineDomain,
                   ShouldEnforceIssueVisibilityRestrictions,
                   CAST(AttachmentsMaxSize AS INT) AS maxAttachmentSize,
                   ShouldOnlyProcessReplies
                FROM IEM_MailboxParameters
                WHERE MailboxID = @MailboxId
            ";

        public async Task<MailboxSettings> GetMailboxSettingsById(int mailboxId)
        {

            Logger.LogEntry();

            Logger.LogIncomingValues(new { mailboxId });

            var result = await PerformActionOnOpenConnection(connection =>
            {
                return connection.QueryFirstOrDefaultAsync<MailboxSettings>(_sqlToQueryMailboxSettingsById, new { MailboxId = mailboxId });
            });

            Logger.LogExit();

            return result;
        }

        const string _sqlToGetNotifyUserForMailboxId = "SELECT NotifyUser FROM IEM_MailboxParameters WHERE MailboxID = @MailboxId";

        /// <summary>
        /// Returns the NotifyUser value alone, or null when the mailbox has no row.
        /// </summary>
        public async Task<string> GetNotifyUserForMailbox(int mailboxId)
        {
            Logger.LogEntry();

            Logger.LogIncomingValues(new { mailboxId });

            var result = await PerformActionOnOpenConnection(connection =>
            {
                return connection.QueryFirstOrDefaultAsync<string>(_sqlToGetNotifyUserForMailboxId, new { MailboxId = mailboxId });
            });

            Logger.LogExit();

            return result;

        }
    }
}
