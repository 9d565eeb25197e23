/*
 * Declares typed reads of named application parameters, each with a caller-supplied default, plus
 * one write, a read-only snapshot of all defined parameters, and two async licensing queries.
 * Every read takes a useCache flag, defaulting to true, so callers choose between a cached value
 * and a fresh read.
 */
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Utilities;
using Obverel.Domain.Models;

namespace Obverel.Domain.Business.Licensing.Interfaces;

public interface IApplicationParameterInteractor
{
    /// <summary>
    /// The generic read takes a TryParse-style delegate that turns the stored text into TValue,
    /// with defaultValue as the fallback named in the signature.
    /// </summary>
    TValue GetConvertedApplicationParameterValueOrDefault<TValue>(string parameterName, Utilities.TryParseFunc<TValue> parameterValueTryParser, TValue defaultValue, bool useCache = true);
    /// <summary>
    /// Only some enum-keyed overloads, the string and Boolean ones, take
    /// createIfParameterDoesntExist; no string-keyed overload does.
    /// </summary>
    string? GetApplicationParameterValueOrDefaultAsString(Globals.ApplicationParameter parameter, string? defaultValue = null, bool useCache = true, bool createIfParameterDoesntExist = false);
    string? GetApplicationParameterValueOrDefaultAsString(string parameterName, string? defaultValue = null, bool useCache = true);
    bool GetApplicationParameterValueOrDefaultAsBoolean(string parameterName, bool defaultValue = false, bool useCache = true);
    bool GetApplicationParameterValueOrDefaultAsBoolean(Globals.ApplicationParameter parameter, bool defaultValue = false, bool useCache = true, bool createIfParameterDoesntExist = false);
    int GetApplicationParameterValueOrDefaultAsInt32(string parameterName, int defaultValue = 0, bool useCache = true);
    int GetApplicationParameterValueOrDefaultAsInt32(Globals.ApplicationParameter parameter, int defaultValue = 0, bool useCache = true);
    double GetApplicationParameterValueOrDefaultAsDouble(string parameterName, double defaultValue = 0, bool useCache = true);
    IReadOnlyDictionary<string, string> CurrentlyDefinedApplicationParameters { get; }

    /// <summary>
    /// The write takes the initiating user's ID along with the enum key and new text value.
    /// </summary>
    void SetApplicationParameter(Globals.ApplicationParameter parameter, string value, string initiatingUserId);

    Task<ApplicationFeatureState> GetApplicationFeatureState();
    Task<int> GetRemainingAgentLicenseCount();
}
