using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.History.IssueSubstatusHistory;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.History.Interfaces
{
    /// <summary>
    /// Retrieves issue substatus history
    /// </summary>
    public interface IIssueSubstatusHistoryInteractor
    {
        /// <summary>
        /// Retrieve substatus history
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task<PagedServiceLayerResponse<ViewSubstatusHistory>> Search(IssueSubstatusHistoryRootFilter filter, IUserIds initiatingUser);

        /// <summary>
        /// Save substatus history
        /// </summary>
        /// <param name="history"></param>
        /// <param name="initiatingUserId"></param>
        /// <returns></returns>
        Task<ServiceLayerResponse> SaveSubstatusHistory(SubstatusHistory history, IUserIds initiatingUserId);
    }
}
