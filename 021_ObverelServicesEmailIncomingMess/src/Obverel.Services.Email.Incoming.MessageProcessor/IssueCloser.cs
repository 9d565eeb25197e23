/*
 * Closes an issue by number. Close loads the issue, throws IssueNotFoundException when it is
 * missing and does nothing unless its status is Open, so a call on an issue that is not open
 * changes nothing. CloseIssue then runs four steps in sequence across the issue repository and the
 * survey sender.
 */
using Obverel.Services.Email.Incoming.MessageProcessor.Exceptions;
using Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Obverel.Services.Email.Common.ExtensionMethods;

namespace Obverel.Services.Email.Incoming.MessageProcessor;

public class IssueCloser : IIssueCloser
{
    private readonly ILogger<IssueCloser> _logger;
    private readonly IIssueRepository _issueRepository;
    private readonly ISurveySender _surveySender;

    public IssueCloser(ILogger<IssueCloser> logger, IIssueRepository issueRepository, ISurveySender surveySender)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _logger.LogEntry();

        _issueRepository = issueRepository;
        _surveySender = surveySender;

        _logger.LogExit();
    }

    public async Task Close(int issueNbr, string initiatingUserId)
    {
        _logger.LogEntry();

        _logger.LogIncomingValues(new { issueNbr, initiatingUserId });

        var issue = await _issueRepository.GetExistingIssueByIssueId(issueNbr) ??
                    throw new IssueNotFoundException($"Attempting to close issue #{issueNbr}, but issue was not found.");

        // Any status other than Open, including one that is already closed, returns without
        // changes.
        if (issue.Status == IssueStatus.Open)
        {
            await CloseIssue(initiatingUserId, issue);
        }

        _logger.LogExit();
    }

    /// <summary>
    /// Remaining tasks are cancelled before the close, and the close substatus rules and survey
    /// invite follow it. Every step uses the cause, substatus, class and type fields of the issue
    /// object loaded in Close.
    /// </summary>
    private async Task CloseIssue(string initiatingUserId, ExistingIssue issue)
    {
        var issueNbr = issue.IssueNbr;

        await _issueRepository.CancelRemainingTasks(issueNbr, initiatingUserId);

        await _issueRepository.Close(initiatingUserId, issueNbr, issue.CauseId);

        await _issueRepository.ApplyCloseSubstatusRules(initiatingUserId, issueNbr, issue.SubStatusId);

        await _surveySender.SendSurveyInviteIfNeeded(
            issueNbr,
            issue.ClassId,
            issue.IssueTypeId,
            issue.SubStatusId,
            initiatingUserId);
    }
}
