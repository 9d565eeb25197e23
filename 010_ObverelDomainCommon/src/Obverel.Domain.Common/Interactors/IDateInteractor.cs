/*
 * Puts clock reads and local/UTC conversion behind an interface, and maps a range name to a
 * DateRange relative to a given day.
 */
using System;

namespace Obverel.Domain.Common.Interactors
{
    public interface IDateInteractor
    {
        DateTime GetToday();
        DateRange GetRangeFromRangeName(string rangeName, DateTime today);
        DateTime GetNow();
        DateTime GetUtcNow();
        DateTime ToLocalTime(DateTime dateTime);
        DateTime ToUniversalTime(DateTime dateTime);
    }
}
