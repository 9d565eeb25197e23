/*
 * Contract for support access requests and the tokens behind them. A request is created or
 * extended from passwordless login data, then can be searched, inspected, checked for existence or
 * revoked per user id, while InactiveIfExpired takes no arguments.
 */
using System.Threading;
using System.Threading.Tasks;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authentication;
using Obverel.Domain.Models.SupportUser;

namespace Obverel.Domain.Business.SupportUser.Interfaces
{
    public interface ISupportUserInteractor
    {
        /// <summary>
        /// Only the create and extend calls accept a cancellation token.
        /// </summary>
        Task<ServiceLayerResponse<ViewActiveSupportRequest>> CreateSupportRequest(PasswordlessLoginBase passwordlessLoginData,
            CancellationToken cancellationToken);

        Task<PagedServiceLayerResponse<ViewSupportRequest>> SearchRequests(
            AdvancedSupportRequestRootFilter filter, string initiatingUserId);

        Task<ServiceLayerResponse<ViewActiveSupportRequest>> GetActiveTokenInformation(string initiatingUserId);

        Task<ServiceLayerResponse<RevokeResponse>> RevokeToken(string userId);

        Task<ServiceLayerResponse<ViewActiveSupportRequest>> ExtendToken(PasswordlessLoginBase request,
            CancellationToken cancellationToken);

        /// <summary>
        /// Returns a plain boolean rather than a service response.
        /// </summary>
        Task<bool> DoesActiveTokenExist(string initiatingUserId);

        Task InactiveIfExpired();
    }
}
