/*
 * Sign-in request body with username and password, both marked required and non-nullable in the
 * Swagger schema, plus a holder for the session signing key used when creating tokens.
 */
#nullable enable

using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Core.Models.Authentication
{
  [SwaggerSchema(Required = new [] {"Username", "Password"})]
  public class AuthenticationUser
  {
    [SwaggerSchema("User ID", Nullable = false)]
    public string Username { get; set; } = null!;

    [SwaggerSchema("User Password", Nullable = false)]
    public string Password { get; set; } = null!;
  }

  public class SessionSigningKey
  {
    public string Key { get; set; } = null!;
  }
}
