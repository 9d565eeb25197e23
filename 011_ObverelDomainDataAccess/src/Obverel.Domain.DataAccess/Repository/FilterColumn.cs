using System;

namespace Obverel.Domain.DataAccess.Repository
{
    public class FilterColumn
    {
        /// <summary>
        /// Determines if the Name property is a raw column name or if it's a static value that needs to be escaped
        /// </summary>
        public bool IsRaw { get; set; }

        public string Name { get; set; }

        public object[]? Bindings { get; set; } = Array.Empty<object>();

        /// <summary>
        /// A plain string converts to a non-raw column, so its Name is treated as a value to escape
        /// rather than a column name.
        /// </summary>
        public static implicit operator FilterColumn(string sortValue)
        {
            return new FilterColumn
            {
                IsRaw = false,
                Name = sortValue
            };
        }

        /// <summary>
        /// Marks Name as a column name to use as written.
        /// </summary>
        public static FilterColumn Raw(string column) =>
            new FilterColumn
            {
                IsRaw = true,
                Name = column
            };
    }
}
