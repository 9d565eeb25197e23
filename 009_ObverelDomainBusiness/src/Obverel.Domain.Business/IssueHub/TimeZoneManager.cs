/*
 * Converts date-times between a user time zone and a system time zone, both named once in the
 * constructor. The public methods only choose the direction, and the private AdjustTimeZone
 * overloads do the conversion, with the nullable one delegating to the other.
 */
using Obverel.Domain.Common.ExtensionMethods;

namespace Obverel.Domain.Business.IssueHub;

public class TimeZoneManager
{
    private readonly string _userTimeZone;
    private readonly string _systemTimeZone;

    public TimeZoneManager(string userTimeZone, string systemTimeZone)
    {
        _userTimeZone = userTimeZone;
        _systemTimeZone = systemTimeZone;
    }

    public DateTime? ToSystemTimeZone(DateTime? userTime)
    {
        return AdjustTimeZone(userTime, _userTimeZone, _systemTimeZone);
    }

    public DateTime ToUserTimeZone(DateTime systemTime)
    {
        return AdjustTimeZone(systemTime, _systemTimeZone, _userTimeZone);
    }

    public DateTime? ToUserTimeZone(DateTime? systemTime)
    {
        return AdjustTimeZone(systemTime, _systemTimeZone, _userTimeZone);
    }

    private static DateTime AdjustTimeZone(DateTime date, string fromTimeZone, string toTimeZone)
    {
        // SpecifyKind keeps the ticks but drops any Utc or Local tag before converting between the
        // named zones.
        return DateTime.SpecifyKind(date, DateTimeKind.Unspecified)
            .ConvertFromTimeZone(fromTimeZone, toTimeZone);
    }

    private static DateTime? AdjustTimeZone(DateTime? date, string fromTimeZone, string toTimeZone)
    {
        // Null passes through unchanged.
        return date is null ? null : AdjustTimeZone(date.Value, fromTimeZone, toTimeZone);
    }
}
