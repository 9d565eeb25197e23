/*
 * Saves user-defined field data for an issue by its iid, plus a check over list ids that returns a
 * sequence of ints.
 */
using Obverel.Domain.Models.Issue.Create;
using Obverel.Domain.Models.Issue.UserDefined.IssueData;

namespace Obverel.Domain.DataAccess.Repository.Issues.UserDefined.IssueData.Interfaces;

public interface IUdfIssueDataRepository
{
    Task SaveUdfIssueData(CreateUdfIssueData udfIssueData, int issueIid);
    Task<IEnumerable<int>> CheckListUdfsForActiveTasks(IEnumerable<int> listIds);
    Task SaveAssociatedIssueData(IEnumerable<CreateAssociatedIssueUdfData> udfData, int issueIid);
}
