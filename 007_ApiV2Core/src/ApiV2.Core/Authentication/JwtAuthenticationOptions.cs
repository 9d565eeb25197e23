/*
 * Options for the bearer scheme, where Key is used to validate incoming tokens.
 */
using Microsoft.AspNetCore.Authentication;

namespace Obverel.ApiV2.Core.Authentication
{
  public class JwtAuthenticationOptions : AuthenticationSchemeOptions
  {
    public string Key { get; set; } = "";
  }
}
