/*
 * Base for settings read from name-value pairs. Names are looked up case-insensitively, and typed
 * getters fall back to defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obverel.Domain.DataAccess.Models.Legacy.Parameters;

public abstract class ParameterSettingsBase
{
    private readonly IDictionary<string, string> _parameters;

    protected ParameterSettingsBase(IEnumerable<(string ParameterName, string ParameterValue)> parameters) {
        // Two names that differ only in case collide under the ignore-case comparer, so
        // ToDictionary throws an ArgumentException.
        _parameters = parameters.ToDictionary((ValueTuple<string, string> p) => p.Item1, (ValueTuple<string, string> p) => p.Item2, StringComparer.InvariantCultureIgnoreCase);
    }

    protected int GetInteger(string parameterName, int defaultValue = int.MinValue) {
        // A missing name and unparsable text both return defaultValue, which is int.MinValue
        // unless the caller passes another.
        if (!_parameters.TryGetValue(parameterName, out var value) || !int.TryParse(value, out var result)) {
            return defaultValue;
        }
        return result;
    }

    protected bool GetBool(string parameterName, bool defaultValue = false) {
        if (!_parameters.TryGetValue(parameterName, out var value) || !bool.TryParse(value, out var result)) {
            return defaultValue;
        }
        return result;
    }

    protected string GetString(string parameterName, string defaultValue = "") {
        // A name that is present but holds null also returns defaultValue.
        return _parameters.TryGetValue(parameterName, out var value) ? value ?? defaultValue : defaultValue;
    }
}
