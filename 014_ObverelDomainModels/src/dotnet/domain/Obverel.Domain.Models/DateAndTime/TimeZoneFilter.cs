/*
 * Criteria for time zones on FilterBase with TimeZoneSortOptions: one nullable filter per
 * ViewTimeZone property, with string filters for the names and abbreviations and int filters for
 * the id, the three bias values and the date parts.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;

namespace Obverel.Domain.Models.DateAndTime;

public class TimeZoneFilter : FilterBase<TimeZoneSortOptions>
{
    /// <summary>
    /// The key is TimeZoneID rather than Id, matching ViewTimeZone.
    /// </summary>
    public IntFilter? TimeZoneID { get; set; }

    public StringFilter? TimeZone { get; set; }

    public StringFilter? Display { get; set; }

    public StringFilter? DaylightDisplay { get; set; }

    public StringFilter? DaylightAbbreviation { get; set; }

    public StringFilter? StandardDisplay { get; set; }

    public StringFilter? StandardAbbreviation { get; set; }

    public IntFilter? Bias { get; set; }

    public IntFilter? DaylightBias { get; set; }

    public IntFilter? StandardBias { get; set; }

    /// <summary>
    /// Daylight and Standard criteria come in two parallel runs of eight: year, month, DOWCount,
    /// day of week, hour, minute, second and millisecond.
    /// </summary>
    public IntFilter? DaylightYear { get; set; }

    public IntFilter? DaylightMonth { get; set; }

    public IntFilter? DaylightDOWCount { get; set; }

    public IntFilter? DaylightDayOfWeek { get; set; }

    public IntFilter? DaylightHour { get; set; }

    public IntFilter? DaylightMinute { get; set; }

    public IntFilter? DaylightSecond { get; set; }

    public IntFilter? DaylightMillisecond { get; set; }

    /// <summary>
    /// The Standard run mirrors the Daylight run field for field.
    /// </summary>
    public IntFilter? StandardYear { get; set; }

    public IntFilter? StandardMonth { get; set; }

    public IntFilter? StandardDOWCount { get; set; }

    public IntFilter? StandardDayOfWeek { get; set; }

    public IntFilter? StandardHour { get; set; }

    public IntFilter? StandardMinute { get; set; }

    public IntFilter? StandardSecond { get; set; }

    public IntFilter? StandardMillisecond { get; set; }
}
