namespace Obverel.Domain.Models.User;

public enum RedirectAfterIssueSubmit
{
    /// <summary>
    /// IssueView is 0 and the default; values are implicit, so keep the order.
    /// </summary>
    IssueView,
    IssueSubmit,
    Dashboard,
    IssueHub,

    // Names the other parts use for this enum.
    LogAnother = IssueSubmit,
    SubmitIssue = IssueSubmit,
    OpenIssues = IssueHub,
    MyIssues = IssueHub,
    Calender = IssueHub,
}
