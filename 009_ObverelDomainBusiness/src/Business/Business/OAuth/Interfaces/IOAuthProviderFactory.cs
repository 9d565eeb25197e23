/*
 * Declares choosing the IOAuthProvider implementation for a given ProviderType.
 */
using Obverel.Domain.Business.OAuth.Providers.Interfaces;
using Obverel.Domain.Models.AuthenticationProvider;

namespace Obverel.Domain.Business.OAuth.Interfaces;

public interface IOAuthProviderFactory
{
    IOAuthProvider GetOAuthProvider(ProviderType providerType);
}
