namespace Obverel.Domain.Models.User;

public enum RedirectAfterIssueSubmit
{
    IssueView,
    IssueSubmit,
    Dashboard,
    IssueHub
}
