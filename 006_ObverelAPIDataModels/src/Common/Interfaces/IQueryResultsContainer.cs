using System.Collections.Generic;

namespace ObveRel.Common.Interfaces {
    /// <summary>
    /// A page (or the whole) of query results with its paging, filter and sort description; implemented by <see cref="QueryResultsContainer{T}"/>.
    /// </summary>
    public interface IQueryResultsContainer<T> where T : class {
        bool IsPageIndexZeroBased { get; set; }

        int PageIndex { get; set; }

        int CountForPage { get; set; }

        int PageSize { get; set; }

        long TotalCount { get; set; }

        string FilterCommand { get; set; }

        string SortCommand { get; set; }

        ICollection<T> Collection { get; set; }
    }
}
