/*
 * Reads time zone rows from the TimeZones table, either through a filtered, paged search or by a
 * direct lookup of the time zone linked to a user. Search builds a SqlKata query with one filter
 * call per column, adds paging from the same filter, compiles it, and maps each PagedTimeZones row
 * to a ViewTimeZone through Transform. Lookups by id reuse Search with a filter that sets only
 * TimeZoneID and take the first item. Lookups by user id join Users and run their own query
 * directly, skipping paging and Transform.
 */
using System.Data;
using Dapper;
using Obverel.Domain.DataAccess.ExtensionMethods;
using Obverel.Domain.DataAccess.Repository.DateAndTime.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.DateAndTime;
using Obverel.Domain.Models.Filters;
using Microsoft.Extensions.Logging;
using SqlKata;

namespace Obverel.Domain.DataAccess.Repository.DateAndTime;

public class TimeZoneRepository(IDbConnection connection, ILogger<TimeZoneRepository> logger) : DapperRepository(connection, logger), ITimeZoneRepository
{
    public async Task<Paged<ViewTimeZone>> Search(TimeZoneFilter filter)
    {
        var result = Compile(GetBaseQuery(filter)
            .AddPaging(filter));
        // Rows are read as PagedTimeZones so each can carry TotalItems besides the time zone
        // columns, and Transform is passed in to turn each row into a result item.
        return await _connection.QueryPagedResourceAsync<PagedTimeZones, ViewTimeZone>(result, Transform);
    }

    /// <summary>
    /// Each filter property is paired with the column of the same name on the TZ alias, one call
    /// per column, so a new filter property has no effect until a matching call is added here.
    /// </summary>
    private static Query GetBaseQuery(TimeZoneFilter filter)
    {
        // SqlKata expands the TZ.{ ... } form into one qualified column per name, such as
        // TZ.TimeZoneID and TZ.TimeZone, which gives the same 26 columns that Transform copies.
        return new Query("TimeZones AS TZ")
            .Select("TZ.{ TimeZoneID, TimeZone, Display, DaylightDisplay, DaylightAbbreviation, StandardDisplay, StandardAbbreviation, Bias, DaylightBias, StandardBias, DaylightYear, DaylightMonth, DaylightDOWCount, DaylightDayOfWeek, DaylightHour, DaylightMinute, DaylightSecond, DaylightMillisecond, StandardYear, StandardMonth, StandardDOWCount, StandardDayOfWeek, StandardHour, StandardMinute, StandardSecond, StandardMillisecond }")
            .DefaultIntFilter(filter.TimeZoneID, "TZ.TimeZoneID")
            .DefaultStringFilter(filter.TimeZone, "TZ.TimeZone")
            .DefaultStringFilter(filter.Display, "TZ.Display")
            .DefaultStringFilter(filter.DaylightDisplay, "TZ.DaylightDisplay")
            .DefaultStringFilter(filter.DaylightAbbreviation, "TZ.DaylightAbbreviation")
            .DefaultStringFilter(filter.StandardDisplay, "TZ.StandardDisplay")
            .DefaultStringFilter(filter.StandardAbbreviation, "TZ.StandardAbbreviation")
            .DefaultIntFilter(filter.Bias, "TZ.Bias")
            .DefaultIntFilter(filter.DaylightBias, "TZ.DaylightBias")
            .DefaultIntFilter(filter.StandardBias, "TZ.StandardBias")
            .DefaultIntFilter(filter.DaylightYear, "TZ.DaylightYear")
            .DefaultIntFilter(filter.DaylightMonth, "TZ.DaylightMonth")
            .DefaultIntFilter(filter.DaylightDOWCount, "TZ.DaylightDOWCount")
            .DefaultIntFilter(filter.DaylightDayOfWeek, "TZ.DaylightDayOfWeek")
            .DefaultIntFilter(filter.DaylightHour, "TZ.DaylightHour")
            .DefaultIntFilter(filter.DaylightMinute, "TZ.DaylightMinute")
            .DefaultIntFilter(filter.DaylightSecond, "TZ.DaylightSecond")
            .DefaultIntFilter(filter.DaylightMillisecond, "TZ.DaylightMillisecond")
            .DefaultIntFilter(filter.StandardYear, "TZ.StandardYear")
            .DefaultIntFilter(filter.StandardMonth, "TZ.StandardMonth")
            .DefaultIntFilter(filter.StandardDOWCount, "TZ.StandardDOWCount")
            .DefaultIntFilter(filter.StandardDayOfWeek, "TZ.StandardDayOfWeek")
            .DefaultIntFilter(filter.StandardHour, "TZ.StandardHour")
            .DefaultIntFilter(filter.StandardMinute, "TZ.StandardMinute")
            .DefaultIntFilter(filter.StandardSecond, "TZ.StandardSecond")
            .DefaultIntFilter(filter.StandardMillisecond, "TZ.StandardMillisecond");
    }

    private static ViewTimeZone? Transform(PagedTimeZones timezone)
    {
        // A row whose TimeZone is null, empty or whitespace gives null instead of a ViewTimeZone.
        if(string.IsNullOrWhiteSpace(timezone.TimeZone)) return null;
        // Copies each selected column one to one and leaves out TotalItems, so the result is a
        // plain ViewTimeZone.
        return new ViewTimeZone
        {
            TimeZoneID = timezone.TimeZoneID,
            TimeZone = timezone.TimeZone,
            Display = timezone.Display,
            DaylightDisplay = timezone.DaylightDisplay,
            DaylightAbbreviation = timezone.DaylightAbbreviation,
            StandardDisplay = timezone.StandardDisplay,
            StandardAbbreviation = timezone.StandardAbbreviation,
            Bias = timezone.Bias,
            DaylightBias = timezone.DaylightBias,
            StandardBias = timezone.StandardBias,
            DaylightYear = timezone.DaylightYear,
            DaylightMonth = timezone.DaylightMonth,
            DaylightDOWCount = timezone.DaylightDOWCount,
            DaylightDayOfWeek = timezone.DaylightDayOfWeek,
            DaylightHour = timezone.DaylightHour,
            DaylightMinute = timezone.DaylightMinute,
            DaylightSecond = timezone.DaylightSecond,
            DaylightMillisecond = timezone.DaylightMillisecond,
            StandardYear = timezone.StandardYear,
            StandardMonth = timezone.StandardMonth,
            StandardDOWCount = timezone.StandardDOWCount,
            StandardDayOfWeek = timezone.StandardDayOfWeek,
            StandardHour = timezone.StandardHour,
            StandardMinute = timezone.StandardMinute,
            StandardSecond = timezone.StandardSecond,
            StandardMillisecond = timezone.StandardMillisecond
        };
    }
    
    /// <summary>
    /// Row type for the paged query: it inherits all the ViewTimeZone columns and adds TotalItems,
    /// which IPagedSql asks for.
    /// </summary>
    private class PagedTimeZones : ViewTimeZone, IPagedSql
    {
        public int TotalItems { get; set; }
    }
    
    /// <summary>
    /// Goes through Search, so the id gets the same filter handling and Transform. The result is
    /// null when no row matches or the matching row has a blank TimeZone.
    /// </summary>
    public async Task<ViewTimeZone?> FindAsync(int timezoneId)
    {
        var filter = new TimeZoneFilter
        {
            TimeZoneID = timezoneId
        };
        return (await Search(filter)).Items.FirstOrDefault();
    }

    /// <summary>
    /// Because the WHERE tests a Users column, time zones without a matching user row drop out.
    /// Dapper's QuerySingleOrDefaultAsync gives null for an unknown user and throws if more than
    /// one row comes back. TZ.* is mapped straight to ViewTimeZone without Transform, so a blank
    /// TimeZone still yields an object here.
    /// </summary>
    public async Task<ViewTimeZone?> FindAsync(string userId)
    {
        var query = new Query("TimeZones as TZ")
            .Select("TZ.*")
            .LeftJoin("Users as U", "U.TimeZoneID", "TZ.TimeZoneID")
            .Where("U.UserID", userId);
        var result = Compile(query);
        return await _connection.QuerySingleOrDefaultAsync<ViewTimeZone>(result.Sql, result.NamedBindings);
    }

    /// <summary>
    /// Same lookup as FindAsync by id, reduced to the TimeZone name, with null when no item is
    /// found.
    /// </summary>
    public async Task<string?> GetTimeZoneNameFromTimeZoneId(int timezoneId)
    {
        var filter = new TimeZoneFilter
        {
            TimeZoneID = timezoneId
        };
        return (await Search(filter)).Items.FirstOrDefault()?.TimeZone;
    }

    /// <summary>
    /// Same join as FindAsync by user id but selecting only TZ.TimeZone. ExecuteScalarAsync takes
    /// the first column of the first row, so no match gives null and several matches give the first
    /// without error.
    /// </summary>
    public async Task<string?> GetTimeZoneNameFromUserId(string userId)
    {
        var query = new Query("TimeZones as TZ")
            .Select("TZ.TimeZone")
            .LeftJoin("Users as U", "U.TimeZoneID", "TZ.TimeZoneID")
            .Where("U.UserID", userId);
        var result = Compile(query);
        return await _connection.ExecuteScalarAsync<string>(result.Sql, result.NamedBindings);
    }
}
