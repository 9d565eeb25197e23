/*
 * Declares the OAuth steps: building an authorization URL from a base URL and request, and
 * exchanging a refresh token for a string or an authorization code for a TokenResponse.
 */
using Obverel.Domain.Models.OAuth;

namespace Obverel.Domain.Business.OAuth.Interfaces;

public interface IOAuthFlow
{
    string GetAuthorizationUrl(
        string authorizationUrl,
        CreateAuthorizeUrlRequest createAuthorizeUrlRequest
        );

    Task<string> GetAccessTokenFromRefreshToken(
        IdentityModel.Client.RefreshTokenRequest refreshTokenRequest);

    Task<TokenResponse> GetAccessTokenFromAuthCode(
        IdentityModel.Client.AuthorizationCodeTokenRequest authorizationCodeTokenRequest);
}
