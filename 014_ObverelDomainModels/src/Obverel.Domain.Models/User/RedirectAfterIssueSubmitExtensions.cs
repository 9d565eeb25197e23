namespace Obverel.Domain.Models.User;

/// <summary>
/// Converts <see cref="RedirectAfterIssueSubmit"/> to and from the text the Users.RedirectTo column holds
/// (one of the valid redirect option values: IssueView, IssueSubmit, Dashboard, IssueHub).
/// </summary>
public static class RedirectAfterIssueSubmitExtensions
{
    /// <summary>
    /// Every other value, IssueView or an undefined number alike, gives "IssueView".
    /// </summary>
    public static string GetString(this RedirectAfterIssueSubmit redirect) => redirect switch
    {
        RedirectAfterIssueSubmit.IssueSubmit => "IssueSubmit",
        RedirectAfterIssueSubmit.Dashboard => "Dashboard",
        RedirectAfterIssueSubmit.IssueHub => "IssueHub",
        _ => "IssueView",
    };

    public static RedirectAfterIssueSubmit GetEnum(this string redirectTo) =>
        Enum.TryParse(redirectTo?.Trim(), true, out RedirectAfterIssueSubmit redirect) && Enum.IsDefined(redirect)
            ? redirect
            : RedirectAfterIssueSubmit.IssueView;
}
