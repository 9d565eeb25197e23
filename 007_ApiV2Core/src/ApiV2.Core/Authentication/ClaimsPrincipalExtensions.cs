/*
 * Returns a principal's first UserId claim value, or null if the principal or claim is missing.
 */
using System.Security.Claims;

namespace Obverel.ApiV2.Core.Authentication
{
  public static class ClaimsPrincipalExtensions
  {
    public static string? GetCurrentUserId(this ClaimsPrincipal? principal)
    {
      return principal?.Claims?.FirstOrDefault(c => c.Type == "UserId")?.Value;
    }
  }
}
