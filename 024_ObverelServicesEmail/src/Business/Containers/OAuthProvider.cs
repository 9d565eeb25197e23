using System;

namespace Obverel.Services.Email.Outgoing.Business.Containers
{
    /// <summary>
    /// Used to hold data related to an OAuth provider
    /// </summary>
    public class OAuthProvider
    {
        /// <summary>
        /// The client ID
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// The ID to the client secret stored in the secure storage
        /// </summary>
        public Guid ClientSecretId { get; set; }

        /// <summary>
        /// The ID to the refresh token stored in the secure storage
        /// </summary>
        public Guid? RefreshTokenId { get; set; }
    }
}
