/*
 * Adds paging to the sortable filter base: PageNumber starts at 1, and PageSize stays 0 until
 * SetDefaultPagingIfNeeded fills it.
 */
using System.Text.Json.Serialization;

namespace Obverel.Domain.Models.Filters;

public abstract class FilterBase<TSortFields> : UnpagedFilterBase<TSortFields> where TSortFields : Enum
{
    public int PageNumber { get; set; } = 1;
    public int PageSize { get; set; }
    /// <summary>
    /// System.Text.Json leaves ReturnAll out of its output while it is false.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool ReturnAll { get; set; }
    
    protected FilterBase()
    {
    }

    protected FilterBase(FilterBase<TSortFields> filter): base(filter)
    {
        PageSize = filter.PageSize;
        PageNumber = filter.PageNumber;
    }

    public void SetDefaultPagingIfNeeded(int defaultPageSize)
    {
        // Only a zero size is replaced: 0 with a default of 25 becomes 25, while 10 stays 10.
        if (this.PageSize == 0)
        {
            this.PageSize = defaultPageSize;
        }
    }
}
