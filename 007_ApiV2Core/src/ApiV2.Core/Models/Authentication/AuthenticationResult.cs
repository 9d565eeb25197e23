/*
 * Holds an issued token and its UTC expiry; Token may be null, and Swashbuckle shows the
 * SwaggerSchema texts in API docs.
 */
#nullable enable

using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Core.Models.Authentication
{
    public class AuthenticationResult
    {
        [SwaggerSchema("Authentication Token")]
        public string? Token { get; set; }

        [SwaggerSchema("Token Expiration time in UTC")]
        public DateTime Expiration { get; set; }
    }
}
