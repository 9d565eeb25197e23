/*
 * Reads application parameters by name or by Globals.ApplicationParameter value, turns the stored
 * string into a bool, int or double, and writes parameters through the uncached repository. Each
 * typed getter goes through GetConvertedApplicationParameterValueOrDefault. That method fetches
 * the raw string with a null default, trims it and runs a try-parse delegate, so a missing value
 * or one that will not parse gives the caller's default. For each read, the useCache flag chooses
 * between the cached and the direct repository. The enum overloads pass the enum member's name as
 * the parameter name.
 */
using System.Globalization;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Licensing;

/// <summary>
/// Reads and writes the application parameters (the [Parameters] table), through the cached repository
/// unless the caller asks not to use the cache. Reading never creates a parameter: a missing one gives the default.
/// </summary>
public class ApplicationParameterInteractor : IApplicationParameterInteractor
{
    private readonly ICachedParametersRepository _cachedParametersRepository;
    private readonly IParametersRepository _parametersRepository;

    public ApplicationParameterInteractor(ICachedParametersRepository cachedParametersRepository, IParametersRepository parametersRepository)
    {
        _cachedParametersRepository = cachedParametersRepository;
        _parametersRepository = parametersRepository;
    }

    /// <summary>
    /// This is recomputed from the cached repository on every access. Names are grouped
    /// case-insensitively, so rows differing only in case, such as "PageListSize" and
    /// "pagelistsize", become one key holding the first row's value. Without the grouping,
    /// ToDictionary would throw on the duplicate key.
    /// </summary>
    public IReadOnlyDictionary<string, string> CurrentlyDefinedApplicationParameters =>
        _cachedParametersRepository.GetAllParametersSync()
            .GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First().Value, StringComparer.OrdinalIgnoreCase);

    public TValue GetConvertedApplicationParameterValueOrDefault<TValue>(string parameterName, Utilities.TryParseFunc<TValue> parameterValueTryParser, TValue defaultValue, bool useCache = true)
    {
        // Null is passed as the default so an absent parameter stays distinguishable from a stored
        // value, and the typed default can be applied below.
        var value = GetApplicationParameterValueOrDefaultAsString(parameterName, null, useCache);
        // Trimming lets " 42 " parse as 42. A value that does not parse, such as "abc" for an int,
        // returns defaultValue instead of throwing.
        return value != null && parameterValueTryParser(value.Trim(), out var parsed) ? parsed : defaultValue;
    }

    public string? GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter parameter, string? defaultValue = null, bool useCache = true, bool createIfParameterDoesntExist = false) =>
        GetApplicationParameterValueOrDefaultAsString(parameter.ToString(), defaultValue, useCache);

    public string? GetApplicationParameterValueOrDefaultAsString(string parameterName, string? defaultValue = null, bool useCache = true) =>
        Repository(useCache).GetParameterValueAsStringSync(parameterName, defaultValue) ?? defaultValue;

    public bool GetApplicationParameterValueOrDefaultAsBoolean(string parameterName, bool defaultValue = false, bool useCache = true) =>
        GetConvertedApplicationParameterValueOrDefault<bool>(parameterName, TryParseBoolean, defaultValue, useCache);

    public bool GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter parameter, bool defaultValue = false, bool useCache = true, bool createIfParameterDoesntExist = false) =>
        GetApplicationParameterValueOrDefaultAsBoolean(parameter.ToString(), defaultValue, useCache);

    public int GetApplicationParameterValueOrDefaultAsInt32(string parameterName, int defaultValue = 0, bool useCache = true) =>
        GetConvertedApplicationParameterValueOrDefault<int>(parameterName, int.TryParse, defaultValue, useCache);

    public int GetApplicationParameterValueOrDefaultAsInt32(Globals.ApplicationParameter parameter, int defaultValue = 0, bool useCache = true) =>
        GetApplicationParameterValueOrDefaultAsInt32(parameter.ToString(), defaultValue, useCache);

    public double GetApplicationParameterValueOrDefaultAsDouble(string parameterName, double defaultValue = 0, bool useCache = true) =>
        GetConvertedApplicationParameterValueOrDefault<double>(parameterName,
            (string value, out double parsed) => double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed),
            defaultValue, useCache);

    /// <summary>
    /// Writes go straight to the uncached repository whatever reads use.
    /// </summary>
    public void SetApplicationParameter(Globals.ApplicationParameter parameter, string value, string initiatingUserId) =>
        _parametersRepository.SetApplicationParameterSync(parameter, value, initiatingUserId);

    public Task<ApplicationFeatureState> GetApplicationFeatureState() => _cachedParametersRepository.GetApplicationFeatureState();

    public Task<int> GetRemainingAgentLicenseCount() => _parametersRepository.GetRemainingAgentLicenseCount();

    /// <summary>
    /// Both repositories implement the sync interface, so this flag alone decides whether a read
    /// may be served from the cache.
    /// </summary>
    private IParametersRepositorySync Repository(bool useCache) =>
        useCache ? _cachedParametersRepository : _parametersRepository;

    /// <summary>Parameters hold booleans as True/False, 1/0 or Y/N.</summary>
    private static bool TryParseBoolean(string value, out bool parsed)
    {
        // Upper-casing lets "y", "Yes" and "no" match the cases below. Anything else falls through
        // to bool.TryParse, which takes "true" or "false" in any case, so "2" or "maybe" fails and
        // the caller's default is used.
        switch (value.ToUpperInvariant())
        {
            case "1" or "Y" or "YES":
                parsed = true;
                return true;
            case "0" or "N" or "NO":
                parsed = false;
                return true;
            default:
                return bool.TryParse(value, out parsed);
        }
    }
}
