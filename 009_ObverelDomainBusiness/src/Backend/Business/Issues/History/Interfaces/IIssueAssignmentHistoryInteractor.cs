using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.History.IssueAssignmentHistory;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.History.Interfaces
{
    /// <summary>
    /// Retrieves issue assignment history
    /// </summary>
    public interface IIssueAssignmentHistoryInteractor
    {
        /// <summary>
        /// Retrieve assignment history
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task<PagedServiceLayerResponse<ViewAssignmentHistory>> Search(IssueAssignmentHistoryRootFilter filter, IUserIds initiatingUser);

        /// <summary>
        /// Save assignment history
        /// </summary>
        /// <param name="history"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task<ServiceLayerResponse> SaveAssignmentHistory(CreateAssignmentHistory history, IUserIds initiatingUser);
    }
}
