/*
 * Formats DateTime values from loosely written format strings and converts them between time zones
 * looked up by system id. The format helpers turn every lowercase "m" into "M", and the entry and
 * time variants also widen "yy" to "yyyy". The nullable overloads pass null through and hand real
 * values to the non-nullable ones. FindSystemTimeZoneById throws for an unknown id.
 */
namespace Obverel.Domain.Common.ExtensionMethods;

public static class DateExtensionMethods
{
    public static string ToFormatedString(this DateTime? date,
                                          string         format,
                                          string         defaultValue = "")
    {
        // Every lowercase "m" becomes month, so minutes can't be written in these formats, e.g.
        // "dd/mm/yyyy" gives "dd/MM/yyyy".
        format = format.Replace("m", "M");

        return date?.ToString(format) ?? defaultValue;
    }

    public static DateTime ConvertFromTimeZone(this DateTime source,
                                               string       sourceTimeZone,
                                               string       destinationTimeZone)
    {
        // Ids are compared as exact strings, so equal ids return the value unchanged with no
        // lookup and no Kind check.
        if(sourceTimeZone == destinationTimeZone)
        {
            return source;
        }

        var sourceTz = TimeZoneInfo.FindSystemTimeZoneById(sourceTimeZone);
        // ConvertTimeToUtc throws when source.Kind is Utc or Local and does not agree with
        // sourceTz.
        var utcTime  = TimeZoneInfo.ConvertTimeToUtc(source, sourceTz);
        var destinationTz = TimeZoneInfo.FindSystemTimeZoneById(destinationTimeZone);

        return TimeZoneInfo.ConvertTimeFromUtc(utcTime, destinationTz);
    }

    public static DateTime ConvertFromTimeZone(this DateTimeOffset source,
                                               string              destinationTimeZone)
    {
        var destinationTz = TimeZoneInfo.FindSystemTimeZoneById(destinationTimeZone);

        // If the offset already matches the destination offset at that instant, the clock time is
        // kept. Otherwise it is converted, e.g. 10:00 +01:00 into a zone at +02:00 gives 11:00.
        // Either way the result's Kind is Unspecified.
        return source.Offset == destinationTz.GetUtcOffset(source) ? source.DateTime : TimeZoneInfo.ConvertTime(source, destinationTz).DateTime;
    }

    public static DateTime? ConvertFromTimeZone(this DateTime? source,
                                                string         sourceTimeZone,
                                                string         destinationTimeZone)
    {
        if(source.HasValue)
        {
            return ConvertFromTimeZone((DateTime)source, sourceTimeZone, destinationTimeZone);
        }

        return null;
    }

    public static DateTime ConvertFromUtc(this DateTime source, string destinationTimeZone)
    {
        var destinationTz = TimeZoneInfo.FindSystemTimeZoneById(destinationTimeZone);

        // ConvertTimeFromUtc reads Unspecified as UTC and throws for a Local source.
        return TimeZoneInfo.ConvertTimeFromUtc(source, destinationTz);
    }

    public static DateTime? ConvertFromUtc(this DateTime? source, string destinationTimeZone)
    {
        return source is not null ? ConvertFromUtc((DateTime)source, destinationTimeZone) : null;
    }

    public static DateTime ToTimeZone(this DateTime source, string configuredTimeZone)
    {
        var dst = TimeZoneInfo.FindSystemTimeZoneById(configuredTimeZone);
        // ConvertTime reads an Unspecified source as local time.
        return  TimeZoneInfo.ConvertTime(source, dst);
    }

    public static DateTime ToTimeZone(this DateTime source, TimeZoneInfo configuredTimeZone)
    {
        return TimeZoneInfo.ConvertTime(source, configuredTimeZone);
    }

    public static string FormatBySpecification(this DateTime date, string formattingSpecification)
    {
        var spec = formattingSpecification.Replace("m", "M");
        return date.ToString(spec);
    }

    public static string FormatToStandardDateSpecification(this string rawFormat)
    {
        var result = rawFormat.Replace("m", "M");
        // A two-digit year is widened only when no four-digit year is present: "dd/mm/yy" becomes
        // "dd/MM/yy" and then "dd/MM/yyyy".
        if (!result.Contains("yyyy"))
        {
            result = result.Replace("yy", "yyyy");
        }

        return result;
    }

    public static string FormatBySpecificationForEntry(this DateTime date, string formattingSpecification)
    {
        var spec = formattingSpecification.FormatToStandardDateSpecification();
        return date.ToString(spec);
    }

    public static string FormatBySpecificationWithTime(this DateTime date, string formattingSpecification)
    {
        var spec = formattingSpecification.FormatToStandardDateSpecification();
        // The time part uses the current culture's short time pattern ("t").
        return $"{date.ToString(spec)} {date:t}";
    }
}
