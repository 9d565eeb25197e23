using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue.History.IssueAuditHistory;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.History.Interfaces
{
    /// <summary>
    /// Retrieves issue audit history
    /// </summary>
    public interface IIssueAuditHistoryInteractor
    {
        /// <summary>
        /// Search audit history
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="initiatingUser"></param>
        /// <returns></returns>
        Task<PagedServiceLayerResponse<ViewAuditHistory>> Search(AdvancedAuditHistoryRootFilter filter, IUserIds initiatingUser);
    }
}
