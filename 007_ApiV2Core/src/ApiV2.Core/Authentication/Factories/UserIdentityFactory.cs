/*
 * Builds claims identities that carry a UserId claim and a SessionId claim, using the
 * authentication scheme's name as the identity's authentication type. One overload reads both
 * values from validated token data. The other takes them directly, and the API key handler uses it
 * to pass the raw key header as the session id. The UserId claim type must match what
 * GetCurrentUserId reads.
 */
using System.Collections.Generic;
using System.Security.Claims;
using System.Security.Principal;
using Obverel.Domain.Business.Authorization;
using Microsoft.AspNetCore.Authentication;

namespace Obverel.ApiV2.Core.Authentication.Factories
{
  public static class UserIdentityFactory
  {
    public static IIdentity CreateIdentity(ValidationResult.TokenData userData, AuthenticationScheme scheme)
    {
      var claims = new List<Claim>
      {
        new("UserId", userData.UserId),
        new("SessionId", userData.SessionId)
      };
      return new ClaimsIdentity(claims, scheme.Name);
    }

      public static IIdentity CreateIdentity(string userId, string sessionId, AuthenticationScheme scheme)
      {
          var claims = new List<Claim>
          {
              new("UserId", userId),
              new("SessionId", sessionId)
          };
          return new ClaimsIdentity(claims, scheme.Name);
      }
  }
}
