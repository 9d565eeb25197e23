/*
 * Turns a date string into sortable date-time text, or null when the string is blank or
 * unparseable.
 */
using System;

namespace Obverel.Domain.DataAccess.Repository.Import
{
    public static class ImportDateHelper
    {
        public static string NormalizeDateString(string dateString)
        {
            if (string.IsNullOrWhiteSpace(dateString))
                return null;
            if (!DateTime.TryParse(dateString, out DateTime valueAsDateTime))
                return null;
            // "s" gives yyyy-MM-ddTHH:mm:ss with no offset.
            return valueAsDateTime.ToString("s");
        }
    }
}
