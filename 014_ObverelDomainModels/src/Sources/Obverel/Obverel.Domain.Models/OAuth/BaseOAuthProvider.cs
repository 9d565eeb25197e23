/*
 * Holds the name, client id, client secret and provider type that the create, update and existing
 * OAuth provider shapes inherit.
 */
using Obverel.Domain.Models.Metadata;

namespace Obverel.Domain.Models.OAuth
{
    public class BaseOAuthProvider
    {
        public string Name { get; set; } = null!;

        public string ClientId { get; set; } = null!;

        public string ClientSecret { get; set; } = null!;

        public AuthenticationProvider.ProviderType AuthenticationProviderTypeId { get; set; }
    }
}
