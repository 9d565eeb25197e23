using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Create.Interfaces
{
    public interface IIssueTaskCreateInteractor
    {
        /// <summary>
        /// Creates IAT records for each active task in each active task group, in the given order.
        /// </summary>
        Task<ServiceLayerResponse> AddTasksFromTaskGroups(int issueIid, IEnumerable<int> taskGroupIids, TaskGroupAssigneeContext assigneeContext, IUserIds initiatingUser);
    }
}
