using System;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters;

public class AdvancedFilterSortDTO<T, TSortOptions> : FilterBaseDTO<TSortOptions> where T : AdvancedFilterDTO<T>, new() where TSortOptions : Enum {
    /// <summary>
    /// Gets or sets the 'AdvancedFilter' to filter on.
    /// </summary>
    /// <value>The 'AdvancedFilter' to filter on.</value>
    [SwaggerSchema("Filter to apply.", Nullable = false)]
    public T Filter { get; set; } = new();
}
