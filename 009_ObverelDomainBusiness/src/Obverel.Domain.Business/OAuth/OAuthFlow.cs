/*
 * Builds OAuth authorization URLs and calls the token endpoint through the IdentityModel client
 * helpers. One call exchanges an authorization code for access and refresh tokens, and the other
 * exchanges a refresh token for a new access token. The class keeps no state. Each token call
 * creates and disposes its own HttpClient, and turns an error reported in the response into an
 * exception.
 */
using Obverel.Domain.Business.OAuth.Exceptions;
using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.Models.OAuth;
using IdentityModel.Client;
using TokenResponse = Obverel.Domain.Models.OAuth.TokenResponse;

namespace Obverel.Domain.Business.OAuth
{
    public class OAuthFlow : IOAuthFlow
    {

        public string GetAuthorizationUrl(string authorizationUrl, CreateAuthorizeUrlRequest createAuthorizeUrlRequest)
        {
            // Puts each request field on the endpoint URL as a query parameter, and wraps Extra in
            // Parameters to append further arbitrary pairs.
            var authorizeUrl = new RequestUrl(authorizationUrl)
                .CreateAuthorizeUrl(
                    clientId: createAuthorizeUrlRequest.ClientId,
                    responseType: createAuthorizeUrlRequest.ResponseType,
                    scope: createAuthorizeUrlRequest.Scope,
                    redirectUri: createAuthorizeUrlRequest.RedirectUri,
                    state: createAuthorizeUrlRequest.State,
                    nonce: createAuthorizeUrlRequest.Nonce,
                    loginHint: createAuthorizeUrlRequest.LoginHint,
                    acrValues: createAuthorizeUrlRequest.AcrValues,
                    prompt: createAuthorizeUrlRequest.Prompt,
                    responseMode: createAuthorizeUrlRequest.ResponseMode,
                    codeChallenge: createAuthorizeUrlRequest.CodeChallenge,
                    codeChallengeMethod: createAuthorizeUrlRequest.CodeChallengeMethod,
                    display: createAuthorizeUrlRequest.Display,
                    maxAge: createAuthorizeUrlRequest.MaxAge,
                    uiLocales: createAuthorizeUrlRequest.UiLocales,
                    idTokenHint: createAuthorizeUrlRequest.IdTokenHint,
                    extra: new Parameters(createAuthorizeUrlRequest.Extra));

            return authorizeUrl;
        }

        public async Task<string> GetAccessTokenFromRefreshToken(RefreshTokenRequest refreshTokenRequest)
        {
            // The request object carries the token endpoint address and client credentials, so the
            // client needs no configuration.
            using var httpClient = new HttpClient();

            var response = await httpClient.RequestRefreshTokenAsync(refreshTokenRequest);

            // IsError is set both for a failed HTTP call and for an OAuth error in the body, and
            // only the error text reaches the exception.
            if (response.IsError)
            {
                throw new OAuthTokenException(response.Error);
            }

            // Only the access token is returned, so a new refresh token in the response does not
            // reach the caller.
            return response.AccessToken;
        }

        public async Task<TokenResponse> GetAccessTokenFromAuthCode(AuthorizationCodeTokenRequest authorizationCodeTokenRequest)
        {
            using var httpClient = new HttpClient();

            var response = await httpClient.RequestAuthorizationCodeTokenAsync(authorizationCodeTokenRequest);

            if (response.IsError)
            {
                // Failures here throw a plain Exception rather than OAuthTokenException.
                throw new Exception(response.Error);
            }

            // Keeps only the two tokens, so expiry and the other response fields are dropped.
            return new TokenResponse(response.AccessToken, response.RefreshToken);
        }

    }
}
