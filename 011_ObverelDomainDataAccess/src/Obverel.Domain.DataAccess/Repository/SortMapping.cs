/*
 * Holds sort settings. SortMapping describes one sort column, and a plain string converts
 * implicitly to a non-raw mapping with no bindings and Invert false. SortingData pairs a view sort
 * value with a direction string.
 */
using SqlKata;
using System;

namespace Obverel.Domain.DataAccess.Repository
{
    public class SortMapping
    {
        public bool IsRaw { get; set; }

        public string SortValue { get; set; }

        public object[] Bindings { get; set; } = Array.Empty<object>();

        public bool Invert { get; set; }

        public static implicit operator SortMapping(string sortValue)
        {
            return new SortMapping
            {
                IsRaw = false,
                SortValue = sortValue
            };
        }
    }

    public class SortingData
    {
        public Models.ViewSortingValue? SortOn { get; set; }

        public string? SortDirection { get; set; }
    }
}
