/*
 * Immutable holder for the open issue count, set once through the primary constructor.
 */
namespace Obverel.Domain.Models.IssueHub;

public class IssueHubCounts(int openIssuesCount)
{
    public int OpenIssuesCount { get; } = openIssuesCount;
}
