/*
 * Updates the status of a set of issue ids, recording the initiating user.
 */
namespace Obverel.Domain.DataAccess.Repository.Issues.Close.Interfaces;

public interface ICloseDuplicateIssuesRepository
{
    Task UpdateIssueStatus(IEnumerable<int> issuesToClose, string initiatingUserId);
}
