using System;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO;

/// <summary>
/// Sorting of a search.
/// </summary>
/// <typeparam name="TSortOptions">The fields that can be sorted on.</typeparam>
public class FilterBaseDTO<TSortOptions> where TSortOptions : Enum
{
    /// <summary>Gets or sets the field to sort on.</summary>
    [SwaggerSchema("Field to sort on.")]
    public TSortOptions SortField { get; set; }

    /// <summary>Gets or sets the direction of the sort.</summary>
    [SwaggerSchema("Direction of the sort.")]
    public SortDirectionDTO SortDirection { get; set; }
}
