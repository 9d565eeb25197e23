/*
 * Turns one queued incoming email into either a note on an existing issue or a brand-new issue.
 * ProcessSingleMessage opens a logging scope and hands off to ProcessMessageInTransaction, which
 * runs CreateIssueOrNoteFromQueueItem inside the transaction manager. That method loads the
 * mailbox settings, looks up an existing issue when the subject is a reply, and maps the sender
 * and CC users. It then adds a note or creates an issue, copies filtered attachments, updates the
 * distribution list, optionally closes the issue and sends success notifications. It returns a
 * text summary and the issue number, or throws when the user may not note a closed issue or when a
 * reply-only mailbox gets no match.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Models.Legacy.Users;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using static Obverel.Domain.Licensing.Common.Infrastructure.LicensingPermissions;
using Obverel.Domain.Transactions;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.BlockedAttachments;
using Obverel.Services.Email.Incoming.MessageProcessor.EmailNotifications;
using Obverel.Services.Email.Incoming.MessageProcessor.Exceptions;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Obverel.Services.Email.Incoming.MessageProcessor.UserMapping;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor
{
    public class MessageProcessor : IMessageProcessor
    {
        private readonly ILogger<MessageProcessor> _logger;
        private readonly ITransactionManager _transactionManager;
        private readonly IEmailSubject _emailSubject;
        private readonly INewIssueProcess _newIssueProcess;
        private readonly IExistingIssueProcess _existingIssueProcess;
        private readonly IIssueCloser _issueCloser;
        private readonly IUserMapper _userMapper;
        private readonly IMailboxRepository _mailboxRepository;
        private readonly IIssueRepository _issueRepository;
        private readonly IDistributionListInteractor _distributionListInteractor;
        private readonly ISuccessNotificationProcessor _successNotificationProcessor;
        private readonly IGetExistingIssue _getExistingIssue;
        private readonly IUserRepository _userRepository;
        private readonly IParametersRepository _parametersRepository;
        private readonly IAttachmentFilter _attachmentFilter;
        /// <summary>
        /// Used only to check the CanAddNoteAfterClose permission on closed issues.
        /// </summary>
        private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;

        public MessageProcessor(
            ILogger<MessageProcessor> logger,
            ITransactionManager transactionManager,
            IEmailSubject emailSubject,
            INewIssueProcess newIssueProcess,
            IExistingIssueProcess existingIssueProcess,
            IIssueCloser issueCloser,
            IUserMapper userMapper,
            IMailboxRepository mailboxRepository,
            IIssueRepository issueRepository,
            IDistributionListInteractor distributionListInteractor,
            ISuccessNotificationProcessor successNotificationProcessor,
            IGetExistingIssue getExistingIssue,
            IUserRepository userRepository,
            IParametersRepository parametersRepository,
            IAttachmentFilter attachmentFilter,
            IApplicationLicenseInteractor applicationLicenseInteractor
        )
        {
            // Only the logger is null-checked, because it is used immediately below; a null for
            // any other dependency surfaces at its first use.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));

            _logger.LogEntry();

            _transactionManager = transactionManager;
            _emailSubject = emailSubject;
            _newIssueProcess = newIssueProcess;
            _existingIssueProcess = existingIssueProcess;
            _issueCloser = issueCloser;
            _userMapper = userMapper;
            _mailboxRepository = mailboxRepository;
            _issueRepository = issueRepository;
            _distributionListInteractor = distributionListInteractor;
            _successNotificationProcessor = successNotificationProcessor;
            _getExistingIssue = getExistingIssue;
            _userRepository = userRepository;
            _parametersRepository = parametersRepository;
            _attachmentFilter = attachmentFilter;
            _applicationLicenseInteractor = applicationLicenseInteractor;

            _logger.LogExit();
        }

        /// <summary>
        /// The returned number is 0 when no issue number was produced.
        /// </summary>
        public async Task<(string resultMessage, int issueNbr)> ProcessSingleMessage(QueueItem queueItem)
        {
            _logger.LogEntry();
            // The scope is disposed when the method returns, so every log entry written during the
            // transaction carries the processing id and mailbox id.
            using var scope = _logger.BeginScope(
                "Processing message with ProcessingId {ProcessingId} from mailbox {MailboxId}",
                queueItem.ProcessingId,
                queueItem.SourceSpecificConfigurationId
            );
            _logger.LogIncomingValues(new { queueItem });

            var results = await ProcessMessageInTransaction(queueItem);

            _logger.LogExit();

            return results;
        }

        private async Task<(string resultMessage, int issueNbr)> ProcessMessageInTransaction(QueueItem queueItem)
        {
            // The entire lookup, create, attach, close and notify sequence runs inside this one
            // delegate, and its tuple becomes the result.
            return await _transactionManager.PerformActionInTransactionAsync(
                async () =>
                {
                    _logger.LogDebug($"Processing item {queueItem.ProcessingId}, from mailbox {queueItem.SourceSpecificConfigurationId}");

                    return await CreateIssueOrNoteFromQueueItem(queueItem);
                }
            );
        }

        private async Task<(string resultMessage, int issueNbr)> CreateIssueOrNoteFromQueueItem(QueueItem queueItem)
        {
            // issueNbr stays null until one of the processes supplies a number; noteId stays 0
            // unless an existing issue is updated.
            ExistingIssue existingIssue = null;
            int? issueNbr = null;
            bool shouldClose = false;
            int noteId = 0;

            var mailboxSettings = await _mailboxRepository.GetMailboxSettingsById(queueItem.SourceSpecificConfigurationId);

            var issueMessage = "";

            // Only subjects that IsReply accepts trigger a lookup. Otherwise existingIssue remains
            // null and the new-issue path is taken.
            if (_emailSubject.IsReply(queueItem.Subject))
            {
                existingIssue = await _getExistingIssue.GetExistingIssueByEmailSubject(queueItem.Subject);
            }

            // Both mappings receive the matched issue number, or null when no issue was found.
            var initiatingUser = await _userMapper.MapQueueItemToSubmittingUser(queueItem, mailboxSettings, existingIssue?.IssueNbr);

            var ccUsers = await _userMapper.MapQueueItemToCcUsers(queueItem, mailboxSettings, existingIssue?.IssueNbr);

            if (existingIssue != null)
            {
                // This check runs before any note is written. It blocks only when the issue is
                // Closed and the initiating user lacks CanAddNoteAfterClose, and the message uses
                // the configured issue label.
                if (existingIssue.Status == IssueStatus.Closed && !(_applicationLicenseInteractor.DoesUserHavePermission(initiatingUser.IemUser.Id, UserPermissions.CanAddNoteAfterClose)))
                {
                    var issueLabel = await _parametersRepository.GetIssueLabel();
                    throw new UserDoesNotHavePermissionException($"{issueLabel} #{existingIssue.IssueNbr} found, but the user ({initiatingUser.IemUser.Id}) does not have the permission to add a note to a closed {issueLabel.ToLower()}.");
                }

                (issueNbr, shouldClose, noteId) = await _existingIssueProcess.TryProcessingIssueUpdate(queueItem, mailboxSettings, initiatingUser.IemUser.Id, existingIssue);
            }

            // issueNbr can still be null here even after a match, if TryProcessingIssueUpdate
            // returns none. In that case a reply-only mailbox throws, while any other mailbox
            // falls through to create a new issue.
            if (!issueNbr.HasValue && mailboxSettings.ShouldOnlyProcessReplies)
            {
                var issueLabel = await _parametersRepository.GetIssueLabel();
                throw new ReplyOnlyMailboxException("Mailbox is configured to only process replies, but no existing " + issueLabel + " found.");
            }

            if (!issueNbr.HasValue)
            {
                (issueNbr, shouldClose) = await _newIssueProcess.CreateNewIssueFromMessage(queueItem, mailboxSettings, initiatingUser.IemUser);

                // A verbatim, non-interpolated string, so the doubled braces appear literally in
                // the result text.
                issueMessage = @"{{Created #}}";
            }
            else
            {
                issueMessage = @"{{Note added to #}}";
            }

            // If the new-issue process also returns null, attachments, distribution list, closing
            // and notifications are all skipped, and 0 is returned.
            if (issueNbr.HasValue)
            {
                await CopyAttachmentsToIssue(mailboxSettings, queueItem, issueNbr.Value, initiatingUser.IemUser.Id);
                // When ccUsers is null, the null-conditional passes null rather than an empty
                // list.
                await _distributionListInteractor.UpdateDistributionListWithUsers(ccUsers?.Select(e => e.IemUser).ToList(), issueNbr);

                // Closing runs after attachments and the distribution list have been written, so
                // both apply to the issue before it is closed.
                if (shouldClose)
                {
                    await _issueCloser.Close(issueNbr.Value, initiatingUser.IemUser.Id);
                }

                // The choice depends on whether a matching issue was found, not on which process
                // supplied issueNbr.
                if (existingIssue == null)
                {
                    await _successNotificationProcessor.SendSuccessEmailsForNewIssue(queueItem.SourceSpecificConfigurationId, issueNbr.Value, initiatingUser.IemUser.Id);
                }
                else
                {
                    await _successNotificationProcessor.SendSuccessEmailsForExistingIssue(queueItem.SourceSpecificConfigurationId, existingIssue, initiatingUser.IemUser.Id, noteId);
                }
            }

            var resultMessage = new List<string>()
            {
                issueMessage
            };

            // The created-user lines come first, then the action line, joined by newlines. For
            // example, a newly added submitter with no new CC users gives "Created User <id>"
            // followed by "{{Note added to #}}".
            return (string.Join("\n", GenerateCreatedUserMessages(initiatingUser, ccUsers).Concat(resultMessage)), issueNbr ?? 0);
        }

        private string GenerateCreatedUserMessage(UserMapper.MappedUser user)
        {
            // The caller already filters out users not added during mapping, so this empty string
            // is never produced there.
            if (!user.AddedToDatabaseDuringMapping)
            {
                return string.Empty;
            }
            return $"Created User {user.IemUser.Id}";
        }

        private IEnumerable<string> GenerateCreatedUserMessages(UserMapper.MappedUser submittingUser, IEnumerable<UserMapper.MappedUser> users)
        {
            // Union removes duplicates under the element type's default equality, which keeps a
            // submitter who also appears among the CC users from being listed twice.
            var allUsers = new List<UserMapper.MappedUser>() { submittingUser }.Union(users);
            return allUsers.Where(u => u.AddedToDatabaseDuringMapping).Select(GenerateCreatedUserMessage);
        }

        private async Task CopyAttachmentsToIssue(MailboxSettings mailboxSettings, QueueItem message, int issueNbr, string userId)
        {
            // A null message or null attachment list becomes an empty list, so the filter is still
            // called and nothing is mapped.
            var attachments = (message?.Attachments?.ToList() ?? new List<Attachment>());

            // Only attachments that pass the mailbox's filter are mapped, each attributed to the
            // initiating user.
            var filteredAttachments = await _attachmentFilter.FilterAttachments(attachments, mailboxSettings);

            foreach (var attachment in filteredAttachments)
            {
                await _issueRepository.MapAttachmentToIssue(issueNbr, userId, attachment);
            }
        }
    }
}
