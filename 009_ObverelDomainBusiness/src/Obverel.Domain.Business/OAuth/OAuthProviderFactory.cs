/*
 * Maps a provider type to an OAuth provider, giving each new provider the one OAuth flow injected
 * into the factory.
 */
using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.Business.OAuth.Providers;
using Obverel.Domain.Business.OAuth.Providers.Interfaces;
using Obverel.Domain.Models.AuthenticationProvider;

namespace Obverel.Domain.Business.OAuth
{
    public class OAuthProviderFactory : IOAuthProviderFactory
    {
        private readonly IOAuthFlow _oAuthFlow;

        public OAuthProviderFactory(IOAuthFlow oAuthFlow)
        {
            _oAuthFlow = oAuthFlow ?? throw new ArgumentNullException(nameof(oAuthFlow));
        }

        public IOAuthProvider GetOAuthProvider(ProviderType providerType)
        {
            if (providerType == ProviderType.Google)
            {
                return new GoogleOAuthProvider(_oAuthFlow);
            }

            // Any type other than Google yields null, so callers must check the result.
            return null;
        }
    }
}
