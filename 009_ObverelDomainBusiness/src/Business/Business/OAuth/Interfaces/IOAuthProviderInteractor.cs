/*
 * Declares OAuth provider management: getting a provider's authorization URL by ID, turning an
 * authorization code and state into a token saved for a user ID, and create, update, delete and
 * paged search for the initiating user.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.OAuth;

namespace Obverel.Domain.Business.OAuth.Interfaces;

public interface IOAuthProviderInteractor
{
    Task<string> GetAuthorizationUrlForProvider(Guid id);

    Task<ServiceLayerResponse<string>> RequestAndSaveTokenFromAuthorizationCode(string code, string state,
        string userId);

    Task<ServiceLayerResponse<ExistingOAuthProvider>> Create(CreateOAuthProvider provider,
        IUserIds initiatingUser);

    Task<ServiceLayerResponse<ExistingOAuthProvider>> Update(UpdateOAuthProvider provider,
        IUserIds initiatingUser);

    Task<ServiceLayerResponse> Delete(Guid id, IUserIds initiatingUser);

    Task<PagedServiceLayerResponse<ExistingOAuthProvider>> Search(OAuthProviderFilter filter,
        IUserIds initiatingUser);
}
