/*
 * Turns a queued incoming email into a saved issue, then attaches quick-pick extras and an SLA.
 * MapMessageToIssue starts from a baseline issue built from mailbox and system defaults. It then
 * passes the issue through the issue-type, quick-pick and custom-screen mergers, prepends a
 * preamble to the description and applies any tokens found in the message content.
 * CreateNewIssueFromMessage saves the result. Only after the save does it use the new issue number
 * to copy quick-pick attachments and the distribution list and to look up and apply an SLA. It
 * returns that number together with the issue's close flag.
 */
using Obverel.Domain.DataAccess.Models.Legacy.Users;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.CustomScreenMerge;
using Obverel.Services.Email.Incoming.MessageProcessor.IssueTypeMerge;
using Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;
using Obverel.Services.Email.Incoming.MessageProcessor.QuickPickMerge;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor
{
    public class NewIssueProcess : INewIssueProcess
    {
        private readonly IIssueRepository _issueRepository;
        private readonly IMailboxQuickPickRetriever _mailboxQuickPickRetriever;
        private readonly IQuickPickMerger _quickPickMerger;
        private readonly ITokenParser _tokenParser;
        private readonly ITokenMapper _tokenMapper;
        private readonly IMailboxIssueTypeRetriever _mailboxIssueTypeRetriever;
        private readonly IIssueTypeMerger _issueTypeMerger;
        private readonly IMessageBodyProcessor _messageBodyProcessor;
        private readonly IParametersRepository _parametersRepository;
        private readonly ISlaRepository _slaRepository;
        private readonly ICustomScreenMerger _customScreenMerger;
        private readonly IUserIdsFactory _userIdsFactory;
        private readonly ILocationRepository _locationsRepository;

        private readonly ILogger<NewIssueProcess> _logger;

        /// <summary>
        /// The logger is assigned and checked first because LogEntry runs on it before the other
        /// dependencies are stored.
        /// </summary>
        public NewIssueProcess(
            IIssueRepository issueRepository,
            IMailboxQuickPickRetriever mailboxQuickPickRetriever,
            IQuickPickMerger quickPickMerger,
            ITokenParser tokenParser,
            ITokenMapper tokenMapper,
            IMailboxIssueTypeRetriever mailboxIssueTypeRetriever,
            IIssueTypeMerger issueTypeMerger,
            IMessageBodyProcessor messageBodyProcessor,
            IParametersRepository parametersRepository,
            ISlaRepository slaRepository,
            ICustomScreenMerger customScreenMerger,
            IUserIdsFactory userIdsFactory,
            ILocationRepository locationsRepository,
            ILogger<NewIssueProcess> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();
            _issueRepository = issueRepository ?? throw new ArgumentNullException(nameof(issueRepository));
            _mailboxQuickPickRetriever = mailboxQuickPickRetriever ?? throw new ArgumentNullException(nameof(mailboxQuickPickRetriever));
            _quickPickMerger = quickPickMerger ?? throw new ArgumentNullException(nameof(quickPickMerger));
            _tokenParser = tokenParser ?? throw new ArgumentNullException(nameof(tokenParser));
            _tokenMapper = tokenMapper ?? throw new ArgumentNullException(nameof(tokenMapper));
            _mailboxIssueTypeRetriever = mailboxIssueTypeRetriever ?? throw new ArgumentNullException(nameof(mailboxIssueTypeRetriever));
            _issueTypeMerger = issueTypeMerger ?? throw new ArgumentNullException(nameof(issueTypeMerger));
            _messageBodyProcessor = messageBodyProcessor ?? throw new ArgumentNullException(nameof(messageBodyProcessor));
            _parametersRepository = parametersRepository ?? throw new ArgumentNullException(nameof(parametersRepository));
            _slaRepository = slaRepository ?? throw new ArgumentNullException(nameof(slaRepository));
            _customScreenMerger = customScreenMerger ?? throw new ArgumentNullException(nameof(customScreenMerger));
            _userIdsFactory = userIdsFactory;
            _locationsRepository = locationsRepository;
            _logger.LogExit();
        }

        /// <summary>
        /// The issue is fully built in memory before anything is written. Every step after
        /// SaveIssue depends on the number that call returns.
        /// </summary>
        public async Task<(int? NewIssueNbr, bool IssueShouldClose)> CreateNewIssueFromMessage(QueueItem queueItem, MailboxSettings mailboxSettings, IemUser submittingIemUser)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues(new { queueItem, mailboxSettings, submittingIemUser });
            
            NewIssue issue = await MapMessageToIssue(queueItem, mailboxSettings, submittingIemUser);
            
            // The following steps read newIssueNbr.Value, so SaveIssue must return a number here;
            // a null would make .Value throw InvalidOperationException.
            int? newIssueNbr = await _issueRepository.SaveIssue(issue);

            // Copy QuickPick attachments and distribution list to Issue if QuickPick was used
            if (issue.QuickPickId > 0)
            {
                // With a null QuickPickId the lifted comparison above is false, so this block runs
                // only when a merged quick pick has a positive id. Attachments are copied under
                // the submitting user's id.
                await _issueRepository.CopyQuickPickAttachmentsToIssue(
                    issue.QuickPickId.Value,
                    newIssueNbr.Value,
                    submittingIemUser.Id);
                await _issueRepository.CopyQuickPickDistributionListToIssue(
                    issue.QuickPickId.Value,
                    newIssueNbr.Value);
            }

            // The lookup needs the saved issue number and the severity left by the merges, so it
            // has to follow SaveIssue.
            FindSlaToApplyResult? findSlaToApplyResult =
                await _slaRepository.FindSlaToApply(newIssueNbr.Value, issue.SeverityId);

            // A null result makes the lifted comparison false, as does an SlaId of zero or less,
            // and then no SLA is applied. The severity passed on comes from the lookup result, not
            // from the issue.
            if (findSlaToApplyResult?.SlaId > 0)
                await _slaRepository.ApplySlaToIssue(
                    issueNbr: newIssueNbr!.Value,
                    severityId: findSlaToApplyResult.SeverityId,
                    slaId: findSlaToApplyResult.SlaId);
            
            _logger.LogOutgoingValues(new { NewIssueNbr = newIssueNbr.Value, issue.ShouldClose });
            _logger.LogExit();
            return (NewIssueNbr: newIssueNbr.Value, IssueShouldClose: issue.ShouldClose);
        }

        /// <summary>
        /// Mailbox settings and the subject choose the quick pick and issue type up front. Each
        /// merger receives the previous merger's output, so the order of the merges decides which
        /// source is applied last.
        /// </summary>
        private async Task<NewIssue> MapMessageToIssue(QueueItem queueItem, MailboxSettings mailboxSettings, IemUser submittingIemUser)
        {
            QuickPick? quickPick = await _mailboxQuickPickRetriever.RetrieveQuickPick(queueItem.Subject, mailboxSettings);

            IssueTypeTree? issueType = await _mailboxIssueTypeRetriever
                .RetrieveIssueType(queueItem.Subject, mailboxSettings);

            NewIssue issue = await CreateNewIssueFromMessageAndDefaultSettings(queueItem, mailboxSettings, submittingIemUser);
            issue = _issueTypeMerger.Merge(issue, issueType);
            issue = await _quickPickMerger.Merge(issue, quickPick, queueItem.Subject);
            issue = await _customScreenMerger.Merge(issue);
            // The preamble goes in front of the merged description. For example, a preamble "P"
            // and a description "D" give "PD".
            issue = issue.CloneWith(
                newDescription: await _messageBodyProcessor.GetMessagePreamble(mailboxSettings, queueItem)
                             + issue.Description
            );

            // Tokens are parsed from the raw message content, not from the processed HTML
            // description. They are applied after every merge and use the submitter id stored on
            // the issue.
            IList<Token>? tokens = _tokenParser.GetTokensFromString(queueItem.Content);
            if (tokens.Any())
                issue = await _tokenMapper.MapTokensToNewIssue(issue, tokens, issue.SubmittedBy.Id);

            return issue;
        }

        /// <summary>
        /// Builds the baseline issue: status Open, severity and issue type 0, no quick pick or
        /// assignee, the system default priority, and the mailbox's default assignee.
        /// </summary>
        private async Task<NewIssue> CreateNewIssueFromMessageAndDefaultSettings(QueueItem queueItem, MailboxSettings mailboxSettings, IemUser submittingIemUser)
        {
            // If no location is found, location?.Iid is null and the issue has no location.
            var location =  await _locationsRepository.FindById(submittingIemUser.LocationID);
            
            int? defaultClassId = await RetrieveDefaultClass(_parametersRepository, mailboxSettings);
            
            
            return new NewIssue(
                issueNbr: null,
                status: IssueStatus.Open,
                subStatusId: null,
                classId: defaultClassId,
                subject: queueItem.Subject,
                description: await _messageBodyProcessor.ProcessHtml(queueItem),
                quickPickId: null,
                severityId: 0,
                issueTypeId: 0,
                subType1Id: null,
                subType2Id: null,
                subType3Id: null,
                subType4Id: null,
                assignedTo: null,
                priorityId: await _parametersRepository.GetDefaultPriority(),
                nextActionedTo: null,
                submittedBy: _userIdsFactory.Create(submittingIemUser.Id),
                defaultAssignedTo: mailboxSettings.DefaultAssignedToId,
                userDefinedFields: null,
                shouldClose: false,
                organizationId: submittingIemUser.PrimaryOrganizationId,
                locationIid: location?.Iid
            );
        }

        /// <summary>
        /// Returns null when classes are disabled. Otherwise it returns the mailbox's class if it
        /// is positive; for example, a DefaultClassId of 0 falls through to the system default
        /// class.
        /// </summary>
        private async Task<int?> RetrieveDefaultClass(IParametersRepository parametersRepository, MailboxSettings mailboxSettings)
        {
            bool classesEnabled = await _parametersRepository.AreClassesEnabled();

            if (!classesEnabled)
                return default;

            return mailboxSettings.DefaultClassId > 0
                ? mailboxSettings.DefaultClassId
                : await parametersRepository.GetDefaultClass();
        }
    }
}
