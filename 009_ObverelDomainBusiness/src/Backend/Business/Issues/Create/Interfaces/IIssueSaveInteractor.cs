using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.Create;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Create.Interfaces
{
    public interface IIssueSaveInteractor
    {
        /// <summary>
        /// Saves an issue request and returns the InternalId of the created issue.
        /// Caller can use the InternalId to look up the issue's IssueNumber if needed.
        /// </summary>
        Task<ServiceLayerResponse<int>> SaveIssueData(CreateIssue issueData, IUserIds initiatingUser);

        /// <summary>
        /// Recalculates and persists the total hours used by the issue. This should be called when any change is made to the issue that 
        /// may impact the total hours used, such as adding/updating/deleting a work log, issue substatus changes that would impact hours used, SLA updates, etc.
        /// </summary>
        Task<ServiceLayerResponse> UpdateHoursOnIssue(int issueIid);
    }
}
