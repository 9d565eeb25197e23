/*
 * Mirrors a stored OAuth provider, holding the client secret and the refresh token only as Guid
 * references.
 */
using Obverel.Domain.Models.Metadata;

namespace Obverel.Domain.Models.OAuth
{
    public class OAuthProviderRow
    {
        public Guid Id { get; set; }

        public string Name { get; set; } = null!;

        public string ClientId { get; set; } = null!;

        public Guid ClientSecretId { get; set; }

        public Guid? RefreshTokenId { get; set; }

        public  AuthenticationProvider.ProviderType AuthenticationProviderTypeId { get; set; }

        public string ModifiedBy { get; set; } = null!;

        public DateTime ModifiedDate { get; set; }

        /// <summary>
        /// A shallow copy is enough here, because every member is a value type or a string;
        /// assigning to the copy's properties leaves the original unchanged.
        /// </summary>
        public OAuthProviderRow Clone()
        {
            return (OAuthProviderRow)this.MemberwiseClone();
        }
    }
}
