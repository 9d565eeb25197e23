using Obverel.Domain.Business.Users.Interfaces;

namespace Obverel.Domain.Business.Issues.Close.Models;

/// <summary>
/// Request to close issues as duplicates of a parent issue.
/// </summary>
public class CloseDuplicateIssues
{
    /// <summary>The issue number of the parent issue.</summary>
    public int ParentIssueNumber { get; set; }

    /// <summary>The associated-issue user defined field of the parent that receives the duplicates.</summary>
    public int ParentAssociatedIssueUdfId { get; set; }

    /// <summary>The issue numbers of the duplicate issues to close.</summary>
    public IEnumerable<int> DuplicateIssueNumbers { get; set; } = new List<int>();

    /// <summary>The user asking for the close.</summary>
    public IUserIds RequestingUser { get; set; }
}
