/*
 * Finds the issue an incoming email refers to by reading its subject line. The issue label comes
 * from the parameters repository. The subject parser turns the subject and that label into an
 * optional issue number, and the issue repository is queried only when a number is found.
 */
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using Obverel.Services.Email.Common.ExtensionMethods;

namespace Obverel.Services.Email.Incoming.MessageProcessor;

public class GetExistingIssue : IGetExistingIssue
{
    private readonly IIssueRepository _issueRepository;
    private readonly ILogger<GetExistingIssue> _logger;
    private readonly IEmailSubject _emailSubjectParser;
    private readonly IParametersRepository _parametersRepository;

    /// <summary>
    /// The logger and both repositories throw ArgumentNullException when null, but the subject
    /// parser is stored as given.
    /// </summary>
    public GetExistingIssue(IParametersRepository parametersRepository, IIssueRepository issueRepository, ILogger<GetExistingIssue> logger, IEmailSubject emailSubject)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _logger.LogEntry();

        _parametersRepository = parametersRepository ?? throw new ArgumentNullException(nameof(parametersRepository));

        _issueRepository = issueRepository ?? throw new ArgumentNullException(nameof(issueRepository));

        _emailSubjectParser = emailSubject;

        _logger.LogExit();
    }

    public async Task<ExistingIssue> GetExistingIssueByEmailSubject(string subject)
    {
        _logger.LogEntry();

        _logger.LogIncomingValues(new { subject });

        var issueId = _emailSubjectParser.GetIssueNumber(subject, await _parametersRepository.GetIssueLabel());

        // The result is null when the subject yields no number or when the repository finds no
        // issue for it, so callers must handle null despite the non-nullable return type.
        ExistingIssue? exitingIssue = issueId == null
            ? null
            : await _issueRepository.GetExistingIssueByIssueId(issueId.Value);    

        _logger.LogOutgoingValues(new { exitingIssue });

        _logger.LogExit();

        return exitingIssue;
    }
}
