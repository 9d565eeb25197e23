/*
 * Turns a named period such as Last Week into inclusive start and end dates relative to a supplied
 * day. It also wraps the system clock and local/UTC conversions behind IDateInteractor.
 * GetRangeFromRangeName takes today as a parameter instead of reading the clock, so its result
 * depends only on its inputs.
 */
namespace Obverel.Domain.Common.Interactors;

public class DateInteractor : IDateInteractor
{
    public DateTime GetToday() =>
        DateTime.Today;

    public DateRange GetRangeFromRangeName(string namedDateRange, DateTime today)
    {
        DateTime startDate;
        DateTime endDate;

        // Names match case-sensitively. Any unrecognised name, null included, falls to the default
        // single-day range of today. Except in the year cases, the time of day on today carries
        // into both dates.
        switch (namedDateRange)
        {
            case "Today":
                startDate = endDate = today;
                break;
            case "Yesterday":
                startDate = endDate = today.AddDays(-1);
                break;
            case "Tomorrow":
                startDate = endDate = today.AddDays(1);
                break;
            case "This Week":
                // Weeks run Sunday to Saturday because DayOfWeek.Sunday is 0. For a Wednesday (3)
                // the start moves back three days to Sunday, and the end is six days later.
                startDate = today.AddDays(-(int)today.DayOfWeek);
                endDate = startDate.AddDays(6);
                break;
            case "Last Week":
                startDate = today.AddDays(-(int)today.DayOfWeek - 7);
                endDate = startDate.AddDays(6);
                break;
            case "Next Week":
                startDate = today.AddDays(-(int)today.DayOfWeek + 7);
                endDate = startDate.AddDays(6);
                break;
            case "This Month":
                // Subtracting Day minus 1 lands on the first of the month; for example, the 15th
                // goes back 14 days. Adding a month and removing a day then gives the month's last
                // day, whatever the month's length.
                startDate = today.AddDays(1 - today.Day);
                endDate = startDate.AddMonths(1).AddDays(-1);
                break;
            case "Last Month":
                // Steps back a month from this month's first day, so the range covers the whole
                // previous month, even across a year boundary.
                startDate = today.AddDays(1 - today.Day).AddMonths(-1);
                endDate = startDate.AddMonths(1).AddDays(-1);
                break;
            case "Next Month":
                startDate = today.AddDays(1 - today.Day).AddMonths(1);
                endDate = startDate.AddMonths(1).AddDays(-1);
                break;
            case "This Year":
                // Year ranges are built fresh at midnight on January 1, so any time of day on
                // today is dropped.
                startDate = new(today.Year, 1, 1);
                endDate = startDate.AddYears(1).AddDays(-1);
                break;
            case "Last Year":
                startDate = new(today.Year - 1, 1, 1);
                endDate = startDate.AddYears(1).AddDays(-1);
                break;
            case "Next Year":
                startDate = new(today.Year + 1, 1, 1);
                endDate = startDate.AddYears(1).AddDays(-1);
                break;
            default:
                startDate = endDate = today;
                break;
        }

        return new DateRange(startDate, endDate);
    }

    public DateTime GetNow() =>
        DateTime.Now;

    public DateTime GetUtcNow() =>
        DateTime.UtcNow;

    public DateTime ToLocalTime(DateTime dateTime) =>
        dateTime.ToLocalTime();

    public DateTime ToUniversalTime(DateTime dateTime) =>
        dateTime.ToUniversalTime();
}

/// <summary>
/// Immutable pair of dates. Nothing checks that StartDate is not after EndDate.
/// </summary>
public class DateRange(DateTime startDate, DateTime endDate)
{
    public DateTime StartDate { get; } = startDate;

    public DateTime EndDate { get; } = endDate;
}
