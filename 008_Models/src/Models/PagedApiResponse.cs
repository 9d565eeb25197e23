using Obverel.Domain.Models;

namespace Obverel.ApiV2.Site.Models;

/// <summary>
/// An API response carrying one page of a list.
/// </summary>
/// <typeparam name="TData">The type of the list.</typeparam>
public class PagedApiResponse<TData> : ApiResponse<TData>
{
    /// <summary>Gets or sets the paging of the list.</summary>
    public PagingInformation Pagination { get; set; }
}
