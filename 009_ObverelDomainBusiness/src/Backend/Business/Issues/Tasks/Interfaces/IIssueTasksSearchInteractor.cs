/*
 * Searches one issue's tasks with an IssueTaskRootFilter and returns ViewIssueTask results in a
 * paged response.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Tasks;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Tasks.Interfaces
{
    public interface IIssueTasksSearchInteractor
    {
        Task<PagedServiceLayerResponse<ViewIssueTask>> Search(int issueIid, IssueTaskRootFilter filter, IUserIds initiatingUser);
    }
}
