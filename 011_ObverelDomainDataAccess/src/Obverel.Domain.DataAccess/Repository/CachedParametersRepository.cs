/*
 * Wraps a parameters repository with caching: each read goes through ICacheInteractor.GetOrSet
 * under a key built from the parameter or arguments, and reaches the inner repository only when
 * the cache has nothing usable. Writes pass through and remove the parameter's entry, the
 * feature-state entry and both all-parameters lists. With CacheInteractor, entries expire after
 * five seconds and null results are never stored.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Models;
using Obverel.Domain.Transactions;

namespace Obverel.Domain.DataAccess.Repository;

public class CachedParametersRepository : ICachedParametersRepository, IParametersRepository, IParametersRepositorySync
{
    private readonly IParametersRepository _parametersRepository;
    private const string _applicationFeatureStateCacheKey = "ApplicationFeatureStateCacheKey";

    private readonly ICacheInteractor _cacheInteractor;

    public CachedParametersRepository(IParametersRepository parametersRepository, ICacheInteractor cacheInteractor)
    {
        _parametersRepository = parametersRepository;
        _cacheInteractor = cacheInteractor;
    }

    public async Task<ApplicationFeatureState> GetApplicationFeatureState()
    {
        return await _cacheInteractor.GetOrSet(_applicationFeatureStateCacheKey, _parametersRepository.GetApplicationFeatureState);
    }

    /// <summary>
    /// Not cached, so every call reaches the inner repository.
    /// </summary>
    public async Task<int> GetRemainingAgentLicenseCount()
    {
        return await _parametersRepository.GetRemainingAgentLicenseCount();
    }

    public async Task SetApplicationParameter(Globals.ApplicationParameter parameter, string value, string initiatingUserId)
    {
        // The all-parameters list is cached under separate _sync and _async keys, so both must be
        // removed along with the feature state and this parameter's own entry.
        _cacheInteractor.Remove($"{nameof(Globals.ApplicationParameter)}_All_sync");
        _cacheInteractor.Remove($"{nameof(Globals.ApplicationParameter)}_All_async");
        _cacheInteractor.Remove(_applicationFeatureStateCacheKey);
        _cacheInteractor.Remove(GetCacheKeyForParameter(parameter));

        await _parametersRepository.SetApplicationParameter(parameter, value, initiatingUserId);
    }

    public Task<string> GetParameterValueAsString(Globals.ApplicationParameter parameter)
    {
        // All typed getters for one parameter share a key; with CacheInteractor a cached value of
        // another type fails its is-T check, so the getter reloads and overwrites the entry.
        return _cacheInteractor.GetOrSet(
            GetCacheKeyForParameter(parameter),
            () => _parametersRepository.GetParameterValueAsString(parameter)
            );
    }

    public Task<bool> GetParameterValueAsBool(Globals.ApplicationParameter parameter, bool defaultValue = false)
    {
        // A cached bool is returned whatever defaultValue is passed, until the entry expires or is
        // removed.
        return _cacheInteractor.GetOrSet(
            GetCacheKeyForParameter(parameter),
            () => _parametersRepository.GetParameterValueAsBool(parameter, defaultValue)
        );
    }

    public Task<DateTime?> GetParameterValueAsDateTime(Globals.ApplicationParameter parameter, DateTime? defaultValue = null)
    {
        // With CacheInteractor a null result is not stored, so a parameter without a date reaches
        // the inner repository on every call.
        return _cacheInteractor.GetOrSet(
            GetCacheKeyForParameter(parameter),
            () => _parametersRepository.GetParameterValueAsDateTime(parameter, defaultValue)
        );
    }

    public Task<IEnumerable<ApplicationParameterValue>> GetAllParameters()
    {
        return _cacheInteractor.GetOrSet(
            $"{nameof(Globals.ApplicationParameter)}_All_async",
            async () => await _parametersRepository.GetAllParameters()
        );
    }

    public Task<IEnumerable<string>> GetNamesContainingWithValuesEqualTo(string nameContaining, string valueEqualTo)
    {
        // Both arguments are in the key, e.g. "Email" and "1" give
        // "ApplicationParameterNamesContaining_Email_1".
        return _cacheInteractor.GetOrSet(
            $"{nameof(Globals.ApplicationParameter)}NamesContaining_{nameContaining}_{valueEqualTo}",
            async () => await _parametersRepository.GetNamesContainingWithValuesEqualTo(nameContaining, valueEqualTo)
        );
    }

    public Task<Dictionary<string, string>> GetStyles(StyleOwnerType ownerType, string? owner = null)
    {
        return _cacheInteractor.GetOrSet(
            $"SiteStyles_{ownerType}_{owner}",
            async () => await _parametersRepository.GetStyles(ownerType, owner)
        );
    }

    public void SetApplicationParameterSync(Globals.ApplicationParameter parameter, string value, string initiatingUserId)
    {
        _parametersRepository.SetApplicationParameterSync(parameter, value, initiatingUserId);
        _cacheInteractor.Remove(GetCacheKeyForParameter(parameter));
        _cacheInteractor.Remove(_applicationFeatureStateCacheKey);
        _cacheInteractor.Remove($"{nameof(Globals.ApplicationParameter)}_All_sync");
        _cacheInteractor.Remove($"{nameof(Globals.ApplicationParameter)}_All_async");
    }

    public string GetParameterValueAsStringSync(Globals.ApplicationParameter parameter, string? defaultValue = null)
    {
        // The cast throws InvalidCastException if the inner repository lacks
        // IParametersRepositorySync; a null result falls back to defaultValue.
        return _cacheInteractor.GetOrSet(
            GetCacheKeyForParameter(parameter),
            () => ((IParametersRepositorySync)_parametersRepository).GetParameterValueAsStringSync(parameter)
        ) ?? defaultValue!;
    }

    public string GetParameterValueAsStringSync(string parameter, string? defaultValue = null)
    {
        // Keyed on the raw string, so "X" shares an entry with the enum member named X.
        return _cacheInteractor.GetOrSet(
            GetCacheKeyForParameter(parameter),
            () => ((IParametersRepositorySync)_parametersRepository).GetParameterValueAsStringSync(parameter)
        ) ?? defaultValue!;
    }

    public int GetParameterValueAsIntSync(Globals.ApplicationParameter parameter, int defaultValue = 0)
    {
        return _cacheInteractor.GetOrSet(
            GetCacheKeyForParameter(parameter),
            () => ((IParametersRepositorySync)_parametersRepository).GetParameterValueAsIntSync(parameter, defaultValue)
        );
    }

    public bool GetParameterValueAsBoolSync(Globals.ApplicationParameter parameter, bool defaultValue = false)
    {
        return _cacheInteractor.GetOrSet(
            GetCacheKeyForParameter(parameter),
            () => ((IParametersRepositorySync)_parametersRepository).GetParameterValueAsBoolSync(parameter, defaultValue)
        );
    }

    public IEnumerable<ApplicationParameterValue> GetAllParametersSync()
    {
        return _cacheInteractor.GetOrSet(
            $"{nameof(Globals.ApplicationParameter)}_All_sync",
            () => _parametersRepository.GetAllParametersSync()
        );
    }

    /// <summary>
    /// An enum interpolates as its member name, giving "ApplicationParameter_" plus that name,
    /// which the string overload reproduces.
    /// </summary>
    private static string GetCacheKeyForParameter(Globals.ApplicationParameter parameter) => $"{nameof(Globals.ApplicationParameter)}_{parameter}";
    private static string GetCacheKeyForParameter(string parameter) => $"{nameof(Globals.ApplicationParameter)}_{parameter}";
}
