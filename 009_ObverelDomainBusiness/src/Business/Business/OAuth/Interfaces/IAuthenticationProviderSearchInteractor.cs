/*
 * Declares a paged search over authentication providers by root filter for the initiating user,
 * with optional cancellation.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.OAuth;

namespace Obverel.Domain.Business.OAuth.Interfaces;

public interface IAuthenticationProviderSearchInteractor
{
    Task<PagedServiceLayerResponse<ViewAuthenticationProvider>> Search(AuthenticationProviderRootFilter filter,
        IUserIds initiatingUserId, CancellationToken cancellationToken = default);
}
