/*
 * Exposes time zone id, daylight flag and name, each read again from the base dictionary on every
 * property access.
 */
using System.Collections.Generic;

namespace Obverel.Domain.DataAccess.Models.Legacy.Parameters;

public class TimeZoneSettings : ParameterSettingsBase
{
    /// <summary>
    /// Returns 0, not int.MinValue, when the value is missing or unparsable.
    /// </summary>
    public int TimeZoneId { get{ return GetInteger("TimeZoneId", 0); }}

    public bool TimeZoneDlt { get{ return GetBool("TimeZoneDlt"); }}

    public string TimeZone { get{ return GetString("TimeZone"); }}

    public TimeZoneSettings(IEnumerable<(string ParameterName, string ParameterValue)> parameters)
        : base(parameters) { }
}
