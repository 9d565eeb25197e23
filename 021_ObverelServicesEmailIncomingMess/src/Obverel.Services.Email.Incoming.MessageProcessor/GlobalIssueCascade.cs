/*
 * Pushes a change made on a global issue down to each of its child issues. Apply reads six on/off
 * parameters once and builds one prefixed copy of the new note. For every child number from the
 * issue repository, it then loads the child, optionally saves the note, updates only the enabled
 * fields and optionally closes the child through IIssueCloser. The flags are read before the loop,
 * so all children in one call share the same settings.
 */
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;

namespace Obverel.Services.Email.Incoming.MessageProcessor;

public class GlobalIssueCascade : IGlobalIssueCascade
{
    private readonly ILogger<GlobalIssueCascade> _logger;

    private readonly IIssueRepository _issueRepository;
    private readonly IParametersRepository _parametersRepository;
    private readonly IIssueCloser _issueCloser;

    public GlobalIssueCascade(
        ILogger<GlobalIssueCascade> logger,
        IIssueRepository issueRepository,
        IParametersRepository parametersRepository,
        IIssueCloser issueCloser)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _logger.LogEntry();

        _issueRepository = issueRepository;
        _parametersRepository = parametersRepository;
        _issueCloser = issueCloser;

        _logger.LogExit();
    }

    /// <summary>
    /// Keeps the submitting user but prefixes the text with the parent's number. For example, issue
    /// 42 with note "Done" gives "From Global #42: Done".
    /// </summary>
    static Note FormatNoteForGlobalCascade(ExistingIssue issue, Note newNote)
    {
        return new(newNote.SubmittingUserId, "From Global #" + issue.IssueNbr + ": " + newNote.Text);
    }

    public async Task Apply(ExistingIssue issue, Note newNote, FieldsToUpdate fieldsToUpdate,
        string initiatingUserId, MailboxSettings mailboxSettings)
    {
        _logger.LogEntry();

        _logger.LogIncomingValues(new { issue, newNote, fieldsToUpdate, initiatingUserId, mailboxSettings });

        // Each flag gates one part of the cascade: the note copy, assignee, next action, priority,
        // substatus and closing.
        bool isGlobalAddNoteOnChangeEnabled = await _parametersRepository.IsGlobalAddNoteOnChangeEnabled();
        bool isGlobalAssignedToOnChangeEnabled = await _parametersRepository.IsGlobalAssignedToOnChangeEnabled();
        bool isGlobalNextActionOnChangeEnabled = await _parametersRepository.IsGlobalNextActionOnChangeEnabled();
        bool isGlobalPriorityOnChangeEnabled = await _parametersRepository.IsGlobalPriorityOnChangeEnabled();
        bool isGlobalSubstatusOnChangeEnabled = await _parametersRepository.IsGlobalSubstatusOnChangeEnabled();

        bool isGlobalCloseIssueOnChangeEnabled = await _parametersRepository.IsGlobalCloseIssueOnChangeEnabled();

        Note prefixedNote = FormatNoteForGlobalCascade(issue, newNote);

        var childIssueNumbers = await _issueRepository.GetChildIssueNumbers(issue.IssueNbr);

        foreach (var childIssueNumber in childIssueNumbers)
        {
            var childIssue = await _issueRepository.GetExistingIssueByIssueId(childIssueNumber);

            if (isGlobalAddNoteOnChangeEnabled)
            {
                // Whether saving the note reopens the child follows the mailbox's ReOpenOnNote
                // setting.
                await _issueRepository.SaveNoteForIssue(prefixedNote, childIssue!, mailboxSettings.ReOpenOnNote);
            }

            // Fields whose flag is off are set to null, and user-defined fields are always an
            // empty list, so they are never cascaded. The update call below runs for every child
            // whatever the flags are.
            FieldsToUpdate u = new()
            {
                AssignedTo = (isGlobalAssignedToOnChangeEnabled) ? fieldsToUpdate.AssignedTo : null,
                PriorityId = (isGlobalPriorityOnChangeEnabled) ? fieldsToUpdate.PriorityId : null,
                SubStatusId = (isGlobalSubstatusOnChangeEnabled) ? fieldsToUpdate.SubStatusId : null,
                NextActionedTo = (isGlobalNextActionOnChangeEnabled) ? fieldsToUpdate.NextActionedTo : null,
                UserDefinedFields = new List<KeyValuePair<int, string>>()
            };

            var fieldsToUpdateForChildIssue = u;

            await _issueRepository.UpdateIssueWithTokenData(childIssue!, fieldsToUpdateForChildIssue, initiatingUserId);

            // Closing needs both the close flag and the parent's ShouldCloseIssue.
            // IssueCloser.Close acts only on children whose status is Open and throws if a child
            // number no longer loads.
            if (isGlobalCloseIssueOnChangeEnabled && fieldsToUpdate.ShouldCloseIssue)
            {
                await _issueCloser.Close(childIssueNumber, initiatingUserId);
            }
        }

        _logger.LogExit();
    }
}
