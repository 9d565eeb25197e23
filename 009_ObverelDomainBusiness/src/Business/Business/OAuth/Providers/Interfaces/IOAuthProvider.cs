using Obverel.Domain.Models.OAuth;

namespace Obverel.Domain.Business.OAuth.Providers.Interfaces;

public interface IOAuthProvider
{
    Task<string> GetAuthorizationUrl(string clientId, string redirectUri, string state);
    /// <summary>
    /// Generates a request with the AuthorizationCode to get the AccessToken and returns the provider's response
    /// </summary>
    /// <remarks>
    /// The aim is that the interactor handles the provider's response and the specific provider's instance to create our model
    /// </remarks>
    Task<TokenResponse> GetAccessTokenFromAuthCode(string clientId, string clientSecret, string redirectUrl,
        string code);

    /// <summary> 
    /// Generates a request with the refresh token to renew the access token and returns the result 
    /// </summary>
    /// <remarks> 
    /// The aim is that the interactor just have to invoke this and get the refreshed token 
    /// </remarks>
    Task<string> GetAccessTokenFromRefreshToken(string refreshToken, string clientId, string clientSecret);
}
