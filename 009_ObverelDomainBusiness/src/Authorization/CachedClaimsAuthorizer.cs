/*
 * Wraps another claims authorizer and routes each check through the cache interactor's GetOrSet,
 * so the inner authorizer runs only when the key is not cached. Each key joins a shared prefix,
 * the method name and the arguments that apply.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess;
using Obverel.Domain.Models.Authorization;

namespace Obverel.Domain.Business.Authorization;

public class CachedClaimsAuthorizer : ICachedClaimsAuthorizer, IClaimsAuthorizer
{
    private readonly IClaimsAuthorizer _claimsAuthorizer;
    private readonly ICacheInteractor _cacheInteractor;
    /// <summary>
    /// This prefix starts every key built here, and the method-name segment keeps the results of
    /// different checks apart.
    /// </summary>
    private const string _claimsAuthorizerCacheKey = "ClaimsAuthorizerCacheKey";

    public CachedClaimsAuthorizer(IClaimsAuthorizer claimsAuthorizer, ICacheInteractor cacheInteractor)
    {
        _claimsAuthorizer = claimsAuthorizer ?? throw new ArgumentNullException(nameof(claimsAuthorizer));
        _cacheInteractor = cacheInteractor;
    }

    public async Task<bool> Authorize(AuthorizationClaim claim, IUserIds initiatingUser)
    {
        // For a claim whose string form is X and a user id of 42, the key is
        // ClaimsAuthorizerCacheKey_Authorize_X_42. Only initiatingUser.Id goes into the key, so
        // other IUserIds members never change the cached answer.
        return await _cacheInteractor.GetOrSet($"{_claimsAuthorizerCacheKey}_Authorize_{claim}_{initiatingUser.Id}",
            async () => { return await _claimsAuthorizer.Authorize(claim, initiatingUser); });
    }

    public async Task<bool> IsUserAuthorizedToEnableFeature(string initiatingUserId, AuthorizationClaim? claim)
    {
        // A null claim interpolates as an empty string, which gives a key ending in
        // _IsUserAuthorizedToEnableFeature__ followed by the user id.
        return await _cacheInteractor.GetOrSet($"{_claimsAuthorizerCacheKey}_IsUserAuthorizedToEnableFeature_{claim}_{initiatingUserId}",
            async () => { return await _claimsAuthorizer.IsUserAuthorizedToEnableFeature(initiatingUserId, claim); });
    }

    public async Task<bool> AreFeaturesRequiredByClaimEnabled(AuthorizationClaim claim)
    {
        // The key holds no user part, so one cached result is shared by every user for this claim.
        return await _cacheInteractor.GetOrSet($"{_claimsAuthorizerCacheKey}_AreFeaturesRequiredByClaimEnabled_{claim}",
            async () => { return await _claimsAuthorizer.AreFeaturesRequiredByClaimEnabled(claim); });
    }

    public async Task<bool> DoesUserHavePermissionsRequiredByClaim(AuthorizationClaim claim, string initiatingUserId)
    {
        return await _cacheInteractor.GetOrSet($"{_claimsAuthorizerCacheKey}_DoesUserHavePermissionsRequiredByClaim_{claim}_{initiatingUserId}",
            async () => { return await _claimsAuthorizer.DoesUserHavePermissionsRequiredByClaim(claim, initiatingUserId); });
    }

    public bool AreFeaturesRequiredByClaimLicensed(AuthorizationClaim? claim)
    {
        // This uses a synchronous GetOrSet with a plain delegate, and the key depends only on the
        // claim, so a null claim maps to a key ending in an underscore.
        return _cacheInteractor.GetOrSet($"{_claimsAuthorizerCacheKey}_AreFeaturesRequiredByClaimLicensed_{claim}",
            () => { return _claimsAuthorizer.AreFeaturesRequiredByClaimLicensed(claim); });
    }
}
