/*
 * Carries the Google client id plus the decrypted client secret and refresh token from the lookup
 * to the token exchange.
 */
namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers
{
    public class OAuthProviderSettings
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string RefreshToken { get; set; }
    }
}
