/*
 * Holds a logger and an issue-save repository received through its constructor, but defines no
 * methods of its own and does no work with either dependency.
 */
using Obverel.Domain.Business.Issues.Create.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Issues.Create;

public class IssueNotificationInteractor : IIssueNotificationInteractor
{
    private readonly ILogger<IssueNotificationInteractor> _logger;
    private readonly IIssueSaveRepository _issueCreateRepository;

    public IssueNotificationInteractor(
        ILogger<IssueNotificationInteractor> logger,
        IIssueSaveRepository issueCreateRepository)
    {
        _logger = logger;
        _issueCreateRepository = issueCreateRepository;
    }
}
