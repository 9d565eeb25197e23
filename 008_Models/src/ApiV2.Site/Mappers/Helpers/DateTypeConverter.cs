/*
 * Maps between DateTime and DateTimeOffset for AutoMapper, treating DateTime values as wall-clock
 * time in a time zone set by application configuration. Each conversion reads the "TimeZoneID"
 * application parameter, resolves that number to a zone name through the time zone repository, and
 * then converts. The synchronous Convert methods block on the async helpers, so both lookups run
 * again on every mapped value.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.DateAndTime.Interfaces;

namespace Obverel.ApiV2.Site.Mappers.Helpers;

public class DateTypeConverter
    : ITypeConverter<DateTime, DateTimeOffset>,
        ITypeConverter<DateTimeOffset, DateTime>
{
    private readonly IApplicationParameterInteractor _applicationParameterInteractor;
    private readonly ITimeZoneRepository _timeZoneRepository;

    public DateTypeConverter(
        IApplicationParameterInteractor applicationParameterInteractor,
        ITimeZoneRepository timeZoneRepository
    )
    {
        _applicationParameterInteractor = applicationParameterInteractor;
        _timeZoneRepository = timeZoneRepository;
    }

    public DateTimeOffset Convert(
        DateTime source,
        DateTimeOffset destination,
        ResolutionContext context
    )
    {
        // ITypeConverter.Convert is synchronous, so it waits on the task with Result. The
        // destination argument is ignored.
        return ConvertToUtc(source).Result;
    }

    public DateTime Convert(DateTimeOffset source, DateTime destination, ResolutionContext context)
    {
        return ConvertToSystem(source).Result;
    }

    /// <summary>
    /// Converts a DateTime offset to a system local date time.
    /// </summary>
    /// <param name="date">Date to convert the value for.</param>
    /// <returns>The date and time converted to the system timezone.</returns>
    public async Task<DateTime> ConvertToSystem(DateTimeOffset date)
    {
        var systemTimezonename = await GetTimezoneNameForSystemTimeZone();
        return date.ConvertFromTimeZone(systemTimezonename);
    }

    /// <summary>
    /// Converts a system local time to a utc date.
    /// </summary>
    /// <param name="systemDate">Date in the system timezone.</param>
    /// <returns>The date and time converted to UTC.</returns>
    public async Task<DateTimeOffset> ConvertToUtc(DateTime systemDate)
    {
        var timezonename = await GetTimezoneNameForSystemTimeZone();

        // The repository's name must be an id that FindSystemTimeZoneById recognises. Otherwise
        // this throws TimeZoneNotFoundException.
        var timezone = TimeZoneInfo.FindSystemTimeZoneById(timezonename);
        // Without Unspecified, a Utc or Local kind whose offset differs from the zone's would make
        // the DateTimeOffset constructor throw. GetUtcOffset also reads an Unspecified value as
        // time in that zone.
        var localDate = DateTime.SpecifyKind(systemDate, DateTimeKind.Unspecified);
        // For example, in a zone at +02:00, 14:00 local becomes 12:00 +00:00.
        var utcTime = TimeZoneInfo.ConvertTime(
            new DateTimeOffset(localDate, timezone.GetUtcOffset(localDate)),
            TimeZoneInfo.Utc
        );

        return utcTime;
    }

    #region Private Methods

    private Task<string> GetTimezoneNameForSystemTimeZone()
    {
        // The value 26 is used when the parameter is absent.
        var timezoneId = _applicationParameterInteractor.GetApplicationParameterValueOrDefaultAsInt32(
            "TimeZoneID",
            26
        );
        return GetTimeZoneNameFromId(timezoneId);
    }

    private Task<string> GetTimeZoneNameFromId(int timezoneId)
    {
        // The repository's task is returned as is rather than awaited here.
        var timezone = _timeZoneRepository.GetTimeZoneNameFromTimeZoneId(timezoneId);
        return timezone;
    }

    #endregion
}
