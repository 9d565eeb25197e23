/*
 * Defines the name, Bearer, for the token authentication scheme.
 */
namespace Obverel.ApiV2.Core.Authentication
{
  public static class JwtDefaults
  {
    public const string AuthenticationScheme = "Bearer";
  }
}
