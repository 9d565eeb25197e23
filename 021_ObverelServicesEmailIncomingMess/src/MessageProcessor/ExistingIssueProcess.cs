/*
 * Applies an incoming email to an issue that already exists. It checks that the user may see the
 * issue, saves the message as a note, applies any message tokens as field updates, runs substatus
 * rules and, for global issues, cascades the changes. TryProcessingIssueUpdate drives these
 * private steps in a fixed order. The saved note and a single FieldsToUpdate instance are passed
 * on to the later steps. A permission failure propagates to the caller, while a cascade failure is
 * logged and reported without undoing the earlier steps.
 */
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.EmailNotifications;
using Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using System;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Services.Email.Incoming.MessageProcessor.Exceptions;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using System.Linq;

namespace Obverel.Services.Email.Incoming.MessageProcessor
{
    public class ExistingIssueProcess : IExistingIssueProcess
    {
        private readonly IIssueRepository _issueRepository;
        private readonly IReplySeparatorParser _replySeparatorParser;
        private readonly IMessageBodyProcessor _messageBodyProcessor;

        private readonly ITokenMapper _tokenMapper;
        private readonly ITokenParser _tokenParser;

        private readonly IParametersRepository _parametersRepository;

        private readonly IGlobalIssueCascade _globalIssueCascade;
        private readonly IQueueItemErrorNotifier _queueItemErrorNotifier;

        private readonly ILogger _logger;

        public ExistingIssueProcess(IIssueRepository issueRepository, IReplySeparatorParser replySeparatorParser, IMessageBodyProcessor messageBodyProcessor, ITokenMapper tokenMapper, ITokenParser tokenParser, IParametersRepository parametersRepository, IGlobalIssueCascade globalIssueCascade, IQueueItemErrorNotifier queueItemErrorNotifier, ILogger<ExistingIssueProcess> logger)
        {
            _issueRepository = issueRepository;
            _replySeparatorParser = replySeparatorParser;
            _messageBodyProcessor = messageBodyProcessor;

            _tokenMapper = tokenMapper;
            _tokenParser = tokenParser;

            _parametersRepository = parametersRepository;

            _globalIssueCascade = globalIssueCascade;
            _queueItemErrorNotifier = queueItemErrorNotifier;

            _logger = logger;
        }

        /// <summary>
        /// Returns the issue number, whether the message's tokens map to closing this issue, and
        /// the id of the saved note. A UserDoesNotHavePermissionException from the visibility check
        /// passes straight through, and in that case nothing has been saved.
        /// </summary>
        public async Task<(int? issueNbr, bool wasIssueClosed, int noteId)> TryProcessingIssueUpdate(QueueItem queueItem, MailboxSettings mailboxSettings,
            string initiatingUserId, ExistingIssue issue)
        {
            if (issue == null)
            {
                // No issue to update, so a null number and a zero note id tell the caller that
                // nothing was written.
                return (null, false, 0);
            }

            // Tokens are read from the full content, including any text after the reply separator,
            // whereas the note is built from the truncated content.
            var tokensFromMessage = _tokenParser.GetTokensFromString(queueItem.Content);

            var noteId = await HandleUpdatingIssueFromEmail(queueItem, issue, mailboxSettings, tokensFromMessage, initiatingUserId);

            // Evaluated only after the note and field updates have been written, using the same
            // token list.
            var wasIssueClosed = await _tokenMapper.IsCloseIssueTokenMappedToExistingIssue(issue, tokensFromMessage, initiatingUserId);

            return (issue.IssueNbr, wasIssueClosed, noteId);
        }

        private async Task<int> HandleUpdatingIssueFromEmail(QueueItem queueItem, ExistingIssue issue, MailboxSettings mailboxSettings,
            System.Collections.Generic.IList<Token> tokensFromMessage, string initiatingUserId)
        {
            // Runs before anything is saved, so a rejected user leaves the issue with no new note
            // and no field changes.
            await ValidateIsAllowedIssueForUser(mailboxSettings, issue, initiatingUserId);

            var newNote = await MapMessageToNote(queueItem, initiatingUserId, mailboxSettings);
            var noteId = await AddNewNoteToExistingIssue(issue, newNote, mailboxSettings);

            // With no tokens this stays an empty FieldsToUpdate rather than null and the
            // repository update is skipped, but the substatus rules and the cascade still receive
            // it.
            var fieldsToUpdate = new FieldsToUpdate();
            if (tokensFromMessage.Any())
            {
                fieldsToUpdate = await _tokenMapper.MapTokensToFieldsToUpdateForExistingIssue(issue, tokensFromMessage, initiatingUserId);
                await _issueRepository.UpdateIssueWithTokenData(issue, fieldsToUpdate, initiatingUserId);
            }

            // Apply substatus rules after updates from email message:
            await ApplySubstatusRules(initiatingUserId, issue, fieldsToUpdate);

            var useGlobalIssueEnabled = await _parametersRepository.IsUseGlobalIssuesEnabled();
            // The cascade needs all three conditions: BypassGlobal is false, the global-issues
            // parameter is on, and the repository reports the issue as global. The repository is
            // queried only when the first two hold.
            var isGlobalCascadeEnabled = !issue.BypassGlobal && useGlobalIssueEnabled;
            if (isGlobalCascadeEnabled)
            {
                isGlobalCascadeEnabled = await _issueRepository.IsGlobalIssue(issue.IssueNbr);
            }
            if (isGlobalCascadeEnabled)
            {
                // A cascade failure is caught so the local note and updates stand and noteId is
                // still returned. The error goes to the log and to the queue item's error
                // notifier.
                try
                {
                    await _globalIssueCascade.Apply(issue, newNote, fieldsToUpdate, initiatingUserId, mailboxSettings);
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message);
                    await _queueItemErrorNotifier.SendErrorForQueueItem(GenerateGlobalCascadeErrorMessage(issue), queueItem);
                }
            }

            return noteId;
        }

        private async Task ValidateIsAllowedIssueForUser(MailboxSettings mailboxSettings, ExistingIssue issue, string initiatingUserId)
        {
            // When the mailbox does not enforce visibility, this check is skipped entirely.
            if (mailboxSettings.ShouldEnforceIssueVisibilityRestrictions)
            {
                var doesUserHaveAccessToIssue = await _issueRepository.DoesUserHaveAccessToIssue(initiatingUserId, issue.IssueNbr);
                if (!doesUserHaveAccessToIssue)
                {
                    var issueLabel = await _parametersRepository.GetIssueLabel();
                    // With issue label Ticket, issue 42 and user u1, this reads "Ticket #42 found,
                    // but the user (u1) does not have permission to view it."
                    throw new UserDoesNotHavePermissionException($"{issueLabel} #{issue.IssueNbr} found, but the user ({initiatingUserId}) does not have permission to view it.");
                }
            }
        }

        private static string GenerateGlobalCascadeErrorMessage(ExistingIssue issue)
        {
            return $"Global Issue Update cascade failed for #{issue.IssueNbr}";
        }

        private async Task<int> AddNewNoteToExistingIssue(ExistingIssue issue, Note note, MailboxSettings mailboxSettings)
        {
            // The mailbox's ReOpenOnNote flag goes to the repository along with the note. The
            // returned integer is the noteId that TryProcessingIssueUpdate reports.
            return await _issueRepository.SaveNoteForIssue(note, issue, mailboxSettings.ReOpenOnNote);
        }

        private async Task<Note> MapMessageToNote(QueueItem queueItem, string submittingUserId, MailboxSettings mailboxSettings)
        {
            var createdBy = submittingUserId;
            // The content is cut at the reply separator before the mailbox-specific preparation,
            // so text after the separator is left out of the note.
            var noteContent = await _messageBodyProcessor.PrepareMessageContentForIssue(mailboxSettings, TruncateAfterReply(queueItem));

            return new Note(createdBy, noteContent);
        }

        private QueueItem TruncateAfterReply(QueueItem queueItem)
        {
            return queueItem.CloneWith(newContent: _replySeparatorParser.RemoveSeparatorAndAnyTextAfter(queueItem.Content));
        }

        private async Task ApplySubstatusRules(string initiatingUserId, ExistingIssue issue,
            FieldsToUpdate fieldsToUpdate)
        {
            // Rules run only when the email did not set a substatus itself, so this method never
            // overrides a substatus taken from a token.
            if (fieldsToUpdate?.SubStatusId == null)
            {
                // Each flag is true only when the issue's current value Equals the matching value
                // in fieldsToUpdate. Both flags feed the repository's choice of rule.
                var doesCurrentAssignedUserExist = issue.AssignedToIid.Equals(fieldsToUpdate?.AssignedTo);
                var doesCurrentNextActionedToUserExist = issue.NextActionedToIid.Equals(fieldsToUpdate?.NextActionedTo);

                var updateIssuePayload = await _issueRepository.GetApplicableSubstatusRule(initiatingUserId, issue,
                     doesCurrentAssignedUserExist, doesCurrentNextActionedToUserExist, withNote: true);
                // A rule is applied only when one is returned and its substatus differs from the
                // issue's current one, so an unchanged substatus is not written again.
                if (updateIssuePayload != null && updateIssuePayload.SubstatusID != issue?.SubStatusId)
                {
                    await _issueRepository.ApplyUpdateIssueSubstatusRules(issue.IssueNbr, updateIssuePayload.SubstatusID, withNote: true);
                }
            }
        }
    }
}
