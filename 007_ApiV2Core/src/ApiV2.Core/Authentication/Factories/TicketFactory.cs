/*
 * Builds an authentication ticket from an identity by wrapping it in a claims principal, attaching
 * empty authentication properties, and tagging it with the scheme's name.
 */
using Obverel.ApiV2.Core.Authentication.Factories;
using Microsoft.AspNetCore.Authentication;
using System.Security.Claims;
using System.Security.Principal;

namespace Obverel.ApiV2.Core.Authentication.Factories
{
  public static class TicketFactory
  {
    public static AuthenticationTicket CreateTicket(IIdentity identity, AuthenticationScheme scheme)
    {
      var principal = new ClaimsPrincipal(identity);
      var authProperties = new AuthenticationProperties();
      return new AuthenticationTicket(principal, authProperties, scheme.Name);
    }
  }
}
