/*
 * Contract for combining a new issue with an issue type tree, done synchronously.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.IssueTypeMerge;

public interface IIssueTypeMerger
{
    NewIssue Merge(NewIssue issue, IssueTypeTree issueType);
}
