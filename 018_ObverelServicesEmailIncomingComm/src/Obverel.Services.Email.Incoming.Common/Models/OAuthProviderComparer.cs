/*
 * Non-generic comparer that orders OAuthProvider objects by Name, then ClientId, then the hash
 * codes of the two Guid ids.
 */
using System;
using System.Collections;

namespace Obverel.Services.Email.Incoming.Common.Models
{
  public class OAuthProviderComparer : IComparer
  {
    public int Compare(object objectA, object objectB)
    {
      // If either argument is not an OAuthProvider, including null, the result is -1 whatever the
      // argument order.
      if (!(objectA is OAuthProvider oAuthProviderA) || !(objectB is OAuthProvider oAuthProviderB))
      {
        return -1;
      }

      var result = string.Compare(oAuthProviderA.Name, oAuthProviderB.Name, StringComparison.Ordinal);
      if (result == 0)
      {
        // Name is the same.
        result = string.Compare(oAuthProviderA.ClientId, oAuthProviderB.ClientId, StringComparison.Ordinal);
      }

      if (result == 0)
      {
        // Guid hash codes are compared rather than Guid values, so two ids with equal hashes count
        // as equal. A null RefreshTokenId hashes to 0.
        result = oAuthProviderA.ClientSecretId.GetHashCode().CompareTo(oAuthProviderB.ClientSecretId.GetHashCode());
      }

      if (result == 0)
      {
        result = oAuthProviderA.RefreshTokenId.GetHashCode().CompareTo(oAuthProviderB.RefreshTokenId.GetHashCode());
      }

      return result;
    }
  }
}
