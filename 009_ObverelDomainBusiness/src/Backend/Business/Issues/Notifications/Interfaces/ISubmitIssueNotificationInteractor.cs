using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Domain.Business.Issues.Notifications.Interfaces
{
    /// <summary>
    /// Handles the dispatch of notifications when an issue is submitted.
    /// </summary>
    public interface ISubmitIssueNotificationInteractor
    {
        /// <summary>
        /// Processes any notifications defined by the issue submit notification request.
        /// </summary>
        Task<ServiceLayerResponse> Send(SubmitIssueNotificationRequest request, CancellationToken cancellationToken);
    }
}
