/*
 * Contract for finding the issue type tree that matches a subject, exactly or not as a flag
 * chooses.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;

public interface IIssueTypeRepository
{
    Task<IssueTypeTree> GetMatchingIssueTypeTree(string subject, bool matchExact);
}
