namespace Obverel.ApiV2.Site.Extensions;

/// <summary>
/// Conversions between the dates of the business layer (DateTime) and of the API (DateOnly, DateTimeOffset).
/// </summary>
public static class DateExtensions
{
    public static DateOnly? ToNullableDateOnly(this DateTime? value) =>
        value.HasValue ? DateOnly.FromDateTime(value.Value) : null;

    public static DateTime? ToNullableDateTime(this DateOnly? value) =>
        value?.ToDateTime(TimeOnly.MinValue);

    /// <summary>Reads a date stored in UTC as a <see cref="DateTimeOffset"/> with zero offset.</summary>
    public static DateTimeOffset? ToUtcDateTimeOffset(this DateTime? value) =>
        value.HasValue ? new DateTimeOffset(DateTime.SpecifyKind(value.Value, DateTimeKind.Utc)) : null;
}
