/*
 * Puts the licence compliance check behind the cache interactor under one fixed key. A response
 * already stored under that key is handed back without running the underlying
 * LicenseComplianceDetailsInteractor again.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Licensing.Models;
using Obverel.Domain.DataAccess;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Licensing;

/// <summary>
/// Keeps the licence compliance details in the cache for the current scope.
/// </summary>
public class CachedLicenseComplianceDetailsInteractor : ICachedLicenseComplianceDetailsInteractor
{
    /// <summary>
    /// Every caller shares this single key, so there is one stored compliance result per cache.
    /// </summary>
    private const string _cacheKey = "LicenseComplianceDetails";

    private readonly ILicenseComplianceDetailsInteractor _licenseComplianceDetailsInteractor;
    private readonly ICacheInteractor _cacheInteractor;

    public CachedLicenseComplianceDetailsInteractor(ILicenseComplianceDetailsInteractor licenseComplianceDetailsInteractor, ICacheInteractor cacheInteractor)
    {
        _licenseComplianceDetailsInteractor = licenseComplianceDetailsInteractor;
        _cacheInteractor = cacheInteractor;
    }

    public Task<ServiceLayerResponse<LicenseComplianceDetails>> GetComplianceDetails() =>
        _cacheInteractor.GetOrSet(_cacheKey, () => _licenseComplianceDetailsInteractor.GetComplianceDetails());
}
