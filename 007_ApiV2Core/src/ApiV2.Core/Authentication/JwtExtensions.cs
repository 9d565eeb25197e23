using Microsoft.AspNetCore.Authentication;

namespace Obverel.ApiV2.Core.Authentication
{
  /// <summary>
  /// Registers the JWT (Bearer) authentication scheme handled by <see cref="JwtAuthenticationHandler"/>.
  /// </summary>
  public static class JwtExtensions
  {
    public static AuthenticationBuilder AddJwt(this AuthenticationBuilder builder, Action<JwtAuthenticationOptions> configureOptions)
    {
      return builder.AddScheme<JwtAuthenticationOptions, JwtAuthenticationHandler>(JwtDefaults.AuthenticationScheme, configureOptions);
    }
  }
}
