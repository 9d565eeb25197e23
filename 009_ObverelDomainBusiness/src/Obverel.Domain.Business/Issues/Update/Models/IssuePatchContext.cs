using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Issue;

namespace Obverel.Domain.Business.Issues.Update.Models;

/// <summary>
/// Information related to an issue patch operation
/// </summary>
public class IssuePatchContext
{
    /// <summary>
    /// Issue Number
    /// </summary>
    public int IssueNumber { get; set; }

    /// <summary>
    /// Issue before it was patched in the DB, this is the issue snapshot just before patching.
    /// </summary>
    public ViewIssue IssueBeforePatch { get; set; }

    /// <summary>
    /// The IUserIds object responsible for requesting this patch.
    /// Used to validate and audit the patch operation.
    /// </summary>
    public IUserIds InitiatingUser { get; set; }

    /// <summary>
    /// A collection of FieldsUpdate objects
    /// </summary>
    public IList<FieldUpdate> FieldUpdates { get; set; } = [];
}
