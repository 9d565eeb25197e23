/*
 * Pairs an access token with a refresh token, both set through the only constructor, which takes
 * both.
 */
namespace Obverel.Domain.Models.OAuth;

public class TokenResponse
{
    public TokenResponse(string accessToken, string refreshToken)
    {
        this.AccessToken = accessToken;
        this.RefreshToken = refreshToken;
    }

    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
}
