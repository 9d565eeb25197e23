using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.History.IssueNextActionHistory;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.History.Interfaces
{
    /// <summary>
    /// Retrieves issue next action history
    /// </summary>
    public interface IIssueNextActionHistoryInteractor
    {
        /// <summary>
        /// Search next action history
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task<PagedServiceLayerResponse<ViewNextActionHistory>> Search(IssueNextActionHistoryRootFilter filter, IUserIds initiatingUser);

        /// <summary>
        /// Save next action history
        /// </summary>
        /// <param name="history"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task<ServiceLayerResponse> SaveNextActionHistory(CreateNextActionHistory history, IUserIds initiatingUser);
    }
}
