/*
 * Declares claim-based checks that callers can run together or separately: whether a claim's
 * required features are enabled and licensed, and whether a user has its required permissions.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models.Authorization;

namespace Obverel.Domain.Business.Authorization.Interfaces;

public interface IClaimsAuthorizer {
    Task<bool> Authorize(AuthorizationClaim claim, IUserIds initiatingUser);
    Task<bool> IsUserAuthorizedToEnableFeature(string initiatingUserId, AuthorizationClaim? claim);
    Task<bool> AreFeaturesRequiredByClaimEnabled(AuthorizationClaim claim);
    
    Task<bool> DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim claim, string initiatingUserId);
    
    /// <summary>
    /// The only synchronous check here, and it accepts a null claim.
    /// </summary>
    bool AreFeaturesRequiredByClaimLicensed(AuthorizationClaim? claim);
}
