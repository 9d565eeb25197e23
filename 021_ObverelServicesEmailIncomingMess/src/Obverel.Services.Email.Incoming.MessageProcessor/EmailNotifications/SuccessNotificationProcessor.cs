/*
 * Queues follow-up notification emails after an incoming message has created or updated an issue.
 * Each public method first asks the parameters repository whether outgoing email is enabled, and
 * does nothing when it is not. When it is enabled, return addresses are inserted for the mailbox
 * and issue, and then the private helpers reload the issue from the issue repository. They choose
 * action codes from the nested constant classes and pass them to the outgoing email queue
 * repository, which builds the emails. New issues are handled by what is set on the stored issue;
 * existing issues by comparing the stored issue with a snapshot the caller passes in.
 */
using System;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.EmailNotifications
{
    public class SuccessNotificationProcessor : ISuccessNotificationProcessor
    {
        private readonly IParametersRepository _parametersRepository;
        private readonly IOutgoingEmailQueueRepository _outgoingEmailQueueRepository;
        private readonly IIssueRepository _issueRepository;
        private readonly ILogger<SuccessNotificationProcessor> _logger;

        /// <summary>
        /// Action codes passed unchanged to BuildEmailForNewIssue; the string values are what the
        /// repository receives, so renaming a value changes what it is asked to build.
        /// </summary>
        private static class NewIssueEmailActions
        {
            public const string EmptyAssignedTo = "submit";
            public const string PopulatedAssignedTo = "submit_assign";
            public const string PopulatedNextAction = "submit_na";
            public const string SubmitterReceivesEmail = "caller";
        }

        /// <summary>
        /// Action codes passed unchanged to BuildEmailForIssueUpdate, chosen by comparing the
        /// stored issue with the caller's snapshot.
        /// </summary>
        private static class ExistingIssueEmailActions
        {
            public const string NeitherNextActionAndAssignedToAreModified = "add_note";
            public const string ModifiedNextAction = "nextaction_note";
            public const string ModifiedAssignedTo = "assign_note";
        }

        /// <summary>
        /// Success notification processor. This processor is used when an action is successfully completed and is used to build the respective emails based on the action.
        /// </summary>
        /// <param name="parametersRepository">parameters repository</param>
        /// <param name="outgoingEmailQueueRepository">outgoing email queue repository</param>
        /// <param name="issueRepository">issue repository</param>
        /// <param name="logger">logger</param>
        /// <exception cref="ArgumentNullException">
        /// logger
        /// or
        /// outgoingEmailQueueRepository
        /// or
        /// parametersRepository
        /// or
        /// issueRepository
        /// </exception>
        public SuccessNotificationProcessor(IParametersRepository parametersRepository,
            IOutgoingEmailQueueRepository outgoingEmailQueueRepository, IIssueRepository issueRepository,
            ILogger<SuccessNotificationProcessor> logger)
        {
            // The logger is checked and assigned first so that LogEntry can run before the other
            // arguments are validated; a null logger throws before anything else is checked.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();
            _outgoingEmailQueueRepository = outgoingEmailQueueRepository ??
                                            throw new ArgumentNullException(nameof(outgoingEmailQueueRepository));
            _parametersRepository = parametersRepository ?? throw new ArgumentNullException(nameof(parametersRepository));
            _issueRepository = issueRepository ?? throw new ArgumentNullException(nameof(issueRepository));
            _logger.LogExit();
        }

        /// <summary>
        /// Sends success emails for new issue.
        /// </summary>
        /// <param name="mailboxId">The mailbox identifier.</param>
        /// <param name="issueNbr">The issue NBR.</param>
        /// <param name="userId">The user identifier.</param>
        /// <returns></returns>
        public async Task SendSuccessEmailsForNewIssue(int mailboxId,
            int issueNbr, string userId)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues(new { mailboxId, issueNbr, userId });
            // When outgoing email is disabled, neither return addresses nor any emails are queued.
            if (await _parametersRepository.IsOutgoingEmailEnabled())
            {
                // Return addresses for the mailbox and issue are inserted before any email is
                // built for the issue.
                await _outgoingEmailQueueRepository.InsertReturnAddresses(mailboxId, issueNbr);
                await SendEmailsForNewIssues(issueNbr, userId);
            }

            _logger.LogExit();
        }

        /// <summary>
        /// Sends success emails for existing issue.
        /// </summary>
        /// <param name="mailboxId">The mailbox identifier.</param>
        /// <param name="originalIssue">The original issue.</param>
        /// <param name="userId">The user identifier.</param>
        /// <param name="noteId">The note identifier.</param>
        /// <returns></returns>
        public async Task SendSuccessEmailsForExistingIssue(int mailboxId,
            ExistingIssue originalIssue, string userId, int noteId)
        {
            _logger.LogEntry();
            // noteId is passed on but is not included in the logged incoming values.
            _logger.LogIncomingValues(new { mailboxId, originalIssue, userId });
            if (await _parametersRepository.IsOutgoingEmailEnabled())
            {
                await _outgoingEmailQueueRepository.InsertReturnAddresses(mailboxId, originalIssue.IssueNbr);
                await SendEmailsForExistingIssue(originalIssue, userId, noteId);
            }

            _logger.LogExit();
        }

        /// <summary>
        /// Compares the issue as now stored with originalIssue, which the caller captured before
        /// its update. Example: next action unchanged, assignee changed from 5 to 7, noteId 12
        /// gives only assign_note. Both changed gives nextaction_note and assign_note, two emails.
        /// Neither changed with noteId 0 queues nothing.
        /// </summary>
        private async Task SendEmailsForExistingIssue(ExistingIssue originalIssue, string userId, int noteId)
        {
            // A null result from the repository would throw on the property access just below.
            var issue = await _issueRepository.GetExistingIssueByIssueId(originalIssue.IssueNbr);

            // The comparisons are on nullable ids (HasValue is used on the same type below), so
            // two nulls compare equal and count as unchanged.
            if (issue.NextActionedToIid == originalIssue.NextActionedToIid)
            {
                // add_note is queued only when neither field changed and a note was actually added
                // (noteId above zero).
                if (issue.AssignedToIid == originalIssue.AssignedToIid && noteId > 0)
                {
                    await _outgoingEmailQueueRepository.BuildEmailForIssueUpdate(userId, originalIssue.IssueNbr,
                        ExistingIssueEmailActions.NeitherNextActionAndAssignedToAreModified, noteId);
                }
            }

            // This check and the one below are independent, so a change to both fields queues two
            // update emails for the same note.
            if (issue.NextActionedToIid != originalIssue.NextActionedToIid)
            {
                await _outgoingEmailQueueRepository.BuildEmailForIssueUpdate(userId, originalIssue.IssueNbr,
                    ExistingIssueEmailActions.ModifiedNextAction, noteId);
            }

            if (issue.AssignedToIid != originalIssue.AssignedToIid)
            {
                await _outgoingEmailQueueRepository.BuildEmailForIssueUpdate(userId, originalIssue.IssueNbr,
                    ExistingIssueEmailActions.ModifiedAssignedTo, noteId);
            }
        }

        /// <summary>
        /// Always queues exactly one of submit or submit_assign, then caller and submit_na when
        /// their conditions hold, and always ends with the task emails. Example: an assigned issue
        /// with no next action and submitter notification on queues submit_assign, then caller,
        /// then the task emails.
        /// </summary>
        private async Task SendEmailsForNewIssues(int issueNbr, string userId)
        {
            var issue = await _issueRepository.GetExistingIssueByIssueId(issueNbr);

            if (issue.AssignedToIid.HasValue)
            {
                await _outgoingEmailQueueRepository.BuildEmailForNewIssue(userId, issueNbr,
                    NewIssueEmailActions.PopulatedAssignedTo);
            }
            else
            {
                await _outgoingEmailQueueRepository.BuildEmailForNewIssue(userId, issueNbr,
                    NewIssueEmailActions.EmptyAssignedTo);
            }

            // This setting is read from the outgoing email queue repository, not from the
            // parameters repository.
            if (await _outgoingEmailQueueRepository.IsNotifySubmitterEnabled())
            {
                await _outgoingEmailQueueRepository.BuildEmailForNewIssue(userId, issueNbr,
                    NewIssueEmailActions.SubmitterReceivesEmail);
            }

            if (issue.NextActionedToIid.HasValue)
            {
                await _outgoingEmailQueueRepository.BuildEmailForNewIssue(userId, issueNbr,
                    NewIssueEmailActions.PopulatedNextAction);
            }

            // Task emails are built for every new issue, whichever of the branches above ran.
            await _outgoingEmailQueueRepository.BuildEmailForIssueTasks(userId, issueNbr);
        }
    }
}
