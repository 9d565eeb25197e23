/*
 * Declares fetching a provider's mappings by provider Guid for a user, as one ViewProviderMappings
 * rather than a paged list.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.AuthenticationProvider;

namespace Obverel.Domain.Business.OAuth.Interfaces;

public interface IAuthenticationProviderMappingSearchInteractor
{
    Task<ServiceLayerResponse<ViewProviderMappings>> Search(Guid providerId, IUserIds user,
        CancellationToken cancellationToken = default);
}
