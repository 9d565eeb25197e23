using System;
using System.Linq;
using System.Threading.Tasks;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.IssueTypeMerge
{
    /// <summary>
    /// Retrieves issue type
    /// </summary>
    /// <seealso cref="Obverel.Services.Email.Incoming.MessageProcessor.IssueTypeMerge.IMailboxIssueTypeRetriever" />
    public class MailboxIssueTypeRetriever : IMailboxIssueTypeRetriever
    {
        private ILogger<MailboxIssueTypeRetriever> _logger { get; }
        private IIssueTypeRepository _issueTypeRepository { get; }

        /// <summary>
        /// Mailbox issue type retriver. Given the subject of an email and its mailbox settings will retrieve existing issue types matching the subject from the database.
        /// </summary>
        /// <param name="logger">logger</param>
        /// <param name="issueTypeRepository">issue type repository</param>
        /// <exception cref="System.ArgumentNullException">logger</exception>
        public MailboxIssueTypeRetriever(ILogger<MailboxIssueTypeRetriever> logger, IIssueTypeRepository issueTypeRepository)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();
            _issueTypeRepository = issueTypeRepository;
            _logger.LogExit();
        }

        /// <summary>
        /// Retrievals the issue type.
        /// </summary>
        /// <param name="subject">The subject.</param>
        /// <param name="mailboxSettings">The mailbox settings.</param>
        /// <returns></returns>
        public async Task<IssueTypeTree> RetrieveIssueType(string subject, MailboxSettings mailboxSettings)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues(new { subject, mailboxSettings });
            // The repository is queried only when a match flag is set. If both flags are set,
            // exact matching applies, since only the exact flag is passed on.
            if (mailboxSettings.ShouldMatchIssueTypeByExactSubject ||
                mailboxSettings.ShouldMatchIssueTypeByContainedInSubject)
            {
                var tree = await _issueTypeRepository.GetMatchingIssueTypeTree(
                    subject,
                    mailboxSettings.ShouldMatchIssueTypeByExactSubject);

                // When nothing matches, the method falls through to the mailbox default instead of
                // returning null.
                if (tree != null)
                {
                    return tree;
                }
            }

            var returnValue = GetDefaultIssueType(mailboxSettings);
            _logger.LogOutgoingValues(new { returnValue });
            _logger.LogExit();
            return returnValue;
        }

        /// <summary>
        /// The default uses the mailbox's DefaultIssueTypeId with every subtype set to 0, the same
        /// value IssueTypeMerger uses for a missing subtype.
        /// </summary>
        private static IssueTypeTree GetDefaultIssueType(MailboxSettings mailboxSettings)
        {
            return new IssueTypeTree(
                issueTypeId: mailboxSettings.DefaultIssueTypeId,
                subType1Id: 0,
                subType2Id: 0,
                subType3Id: 0,
                subType4Id: 0);
        }
    }
}
