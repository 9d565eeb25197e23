namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters;

using global::System;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

public class AdvancedFilterPageAndSortDTO<T, TSortOptions> : PagedFilterBaseDTO<TSortOptions> where T : AdvancedFilterDTO<T>, new() where TSortOptions : Enum {
    /// <summary>
    /// Gets or sets the 'AdvancedFilter' to filter on.
    /// </summary>
    /// <value>The 'AdvancedFilter' to filter on.</value>
    [SwaggerSchema("Filter to apply.", Nullable = false)]
    public T Filter { get; set; } = new();
}
