/*
 * Implements Google's OAuth steps for the application: building the authorization URL, exchanging
 * an authorization code for tokens, and refreshing an access token. Endpoints come from Google's
 * discovery document through an IdentityModel DiscoveryCache created once in the constructor. Each
 * operation awaits the cache for the endpoint it needs, builds an IdentityModel request, and
 * delegates the call to the injected IOAuthFlow. Because the cache is held per instance, the
 * discovery document is fetched on first use and then reused.
 */
using System.Collections.Generic;
using System;
using IdentityModel;
using IdentityModel.Client;
using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.Business.OAuth.Providers.Interfaces;
using Obverel.Domain.Models.OAuth;
using TokenResponse = Obverel.Domain.Models.OAuth.TokenResponse;

namespace Obverel.Domain.Business.OAuth.Providers;

public class GoogleOAuthProvider : IOAuthProvider
{
    private const string _googleDiscoverUrl = "https://accounts.google.com";
    /// <summary>
    /// A space-separated list of three scopes that are always requested together in the
    /// authorization URL.
    /// </summary>
    private const string _gmailScope =
        "https://mail.google.com/ https://www.googleapis.com/auth/admin.directory.device.chromeos.readonly https://www.googleapis.com/auth/admin.directory.device.mobile.readonly";

    private readonly IOAuthFlow _oauthFlow;
    private readonly IDiscoveryCache _discoveryCache;

    public GoogleOAuthProvider(IOAuthFlow oauthFlow)
    {
        _oauthFlow = oauthFlow ?? throw new ArgumentNullException(nameof(oauthFlow));

        // Turns off IdentityModel's check that the discovered endpoints belong to the discovery
        // authority.
        var discoveryPolicy = new DiscoveryPolicy { ValidateEndpoints = false };
        _discoveryCache = new DiscoveryCache(_googleDiscoverUrl, discoveryPolicy);
    }

    public async Task<string> GetAuthorizationUrl(string clientId, string redirectUri, string state)
    {
        // Requests a code returned by form post, with a consent prompt. Google's
        // access_type=offline asks for a refresh token, which GetAccessTokenFromRefreshToken later
        // needs.
        return _oauthFlow.GetAuthorizationUrl(await GetAuthorizationEndpointFromCache(),
            new CreateAuthorizeUrlRequest
            {
                ClientId = clientId,
                ResponseType = OidcConstants.ResponseTypes.Code,
                Scope = _gmailScope,
                RedirectUri = redirectUri,
                State = state,
                ResponseMode = OidcConstants.ResponseModes.FormPost,
                Prompt = OidcConstants.PromptModes.Consent,
                Extra = new Dictionary<string, string> { { "access_type", "offline" } }
            });
    }

    /// <summary>
    /// Under OAuth, redirectUrl must match the redirect URI that was used when the authorization
    /// URL was built.
    /// </summary>
    public async Task<TokenResponse> GetAccessTokenFromAuthCode(string clientId, string clientSecret,
        string redirectUrl, string code)
    {
        var tokenRequest = new AuthorizationCodeTokenRequest
        {
            Address = await GetTokenEndpointFromCache(),
            GrantType = OidcConstants.GrantTypes.AuthorizationCode,
            ClientId = clientId,
            ClientSecret = clientSecret,
            Code = code,
            RedirectUri = redirectUrl
        };

        return await _oauthFlow.GetAccessTokenFromAuthCode(tokenRequest);
    }

    public async Task<string> GetAccessTokenFromRefreshToken(string refreshToken, string clientId, string clientSecret)
    {
        var refreshTokenRequest = new RefreshTokenRequest
        {
            Address = await GetTokenEndpointFromCache(),
            RefreshToken = refreshToken,
            ClientId = clientId,
            ClientSecret = clientSecret,
            GrantType = OidcConstants.GrantTypes.RefreshToken
        };
        return await _oauthFlow.GetAccessTokenFromRefreshToken(refreshTokenRequest);
    }

    /// <summary>
    /// Both endpoint helpers read the same cached discovery result, so the token and authorization
    /// endpoints come from one fetch.
    /// </summary>
    private async Task<string?> GetTokenEndpointFromCache()
    {
        return (await _discoveryCache.GetAsync()).TokenEndpoint;
    }

    private async Task<string?> GetAuthorizationEndpointFromCache()
    {
        return (await _discoveryCache.GetAsync()).AuthorizeEndpoint;
    }
}
