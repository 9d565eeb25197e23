/*
 * Declares deleting an authentication provider by Guid; here the cancellation token is required.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.OAuth.Interfaces;

public interface IAuthenticationProviderDeleteInteractor
{
    Task<ServiceLayerResponse> Delete(Guid providerId, IUserIds user, CancellationToken cancellationToken);
}
