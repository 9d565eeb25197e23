/*
 * Declares a full update of an authentication provider from a request, and a narrower SetActive
 * that takes just a provider ID and an active flag; both return the provider view.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.OAuth;

namespace Obverel.Domain.Business.OAuth.Interfaces;

public interface IAuthenticationProviderUpdateInteractor
{
    Task<ServiceLayerResponse<ViewAuthenticationProvider>> Update(UpdateAuthenticationProviderRequest request, IUserIds initiatingUser, CancellationToken cancellationToken);
    Task<ServiceLayerResponse<ViewAuthenticationProvider>> SetActive(Guid providerId, bool isActive, IUserIds initiatingUser, CancellationToken cancellationToken);
}
