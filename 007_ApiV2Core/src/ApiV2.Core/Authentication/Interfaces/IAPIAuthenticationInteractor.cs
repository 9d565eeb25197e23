/*
 * Contract for exchanging username and password credentials for a signed token and its expiry.
 */
using Obverel.Domain.Models;
using Obverel.ApiV2.Core.Models.Authentication;

namespace Obverel.ApiV2.Core.Authentication.Interfaces
{
    public interface IAPIAuthenticationInteractor
    {
        Task<ServiceLayerResponse<AuthenticationResult>> Authenticate(AuthenticationUser? authenticationUser);
    }
}
