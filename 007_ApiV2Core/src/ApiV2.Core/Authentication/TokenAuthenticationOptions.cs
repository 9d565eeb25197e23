/*
 * Settings for the API key scheme: the key comes from the X-Api-Key header, and the scheme name
 * and authentication type are fixed to "API Key".
 */
using Microsoft.AspNetCore.Authentication;

namespace Obverel.ApiV2.Core.Authentication
{
  public class TokenAuthenticationOptions : AuthenticationSchemeOptions
  {
    public const string HeaderName = "X-Api-Key";
    public const string DefaultScheme = "API Key";

    public string Scheme => DefaultScheme;

    public string AuthenticationType = DefaultScheme;
  }
}
