using System;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO;

/// <summary>
/// Paging and sorting of a search.
/// </summary>
/// <typeparam name="TSortOptions">The fields that can be sorted on.</typeparam>
public class PagedFilterBaseDTO<TSortOptions> : FilterBaseDTO<TSortOptions> where TSortOptions : Enum
{
    /// <summary>Gets or sets the page to return, starting at 1.</summary>
    [SwaggerSchema("Page to return, starting at 1.")]
    public int PageNumber { get; set; } = 1;

    /// <summary>Gets or sets the number of items a page (0: the default page size).</summary>
    [SwaggerSchema("Number of items a page.")]
    public int PageSize { get; set; }
}
