/*
 * Converts a DateTime, read as a time in the named system time zone, to UTC by looking up that
 * zone by its identifier.
 */
using System;

namespace Obverel.Services.Email.Incoming.EmailRetriever
{
    public static class DateTimeExtensions
    {
        public static DateTime ToUtc(this DateTime source, string sourceTimeZone)
        {
            var sourceTz = TimeZoneInfo.FindSystemTimeZoneById(sourceTimeZone);
            return TimeZoneInfo.ConvertTimeToUtc(source, sourceTz);
        }
    }
}
