/*
 * Declares creating an authentication provider from a request for the initiating user, with an
 * optional cancellation token defaulting to none.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.OAuth;

namespace Obverel.Domain.Business.OAuth.Interfaces;

public interface IAuthenticationProviderCreateInteractor
{
    Task<ServiceLayerResponse<ViewAuthenticationProvider>> Create(
        CreateAuthenticationProviderRequest request, IUserIds initiatingUserId,
        CancellationToken cancellationToken = default);
}
