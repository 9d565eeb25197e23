namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters;

using global::System.Collections.Generic;
using Swashbuckle.AspNetCore.Annotations;

public abstract class AdvancedFilterDTO<T> {
    /// <summary>
    /// Gets or sets a value indicating whether all of the filters in this filter should be negated.
    /// </summary>
    /// <value><c>true</c> if all of the filters in this filter should be negated; otherwise, <c>false</c>.</value>
    [SwaggerSchema("If set to true will negate all criteria in this filter.", Nullable = false)]
    public bool NegateAll { get; set; }

    /// <summary>
    /// Gets or sets a value indicating the type of logical operator that will be used.
    /// Return results are based on data that matches all the Criteria in the filter, or any of the criteria in the filter.
    /// </summary>
    /// <value>The query operator (and/or).</value>
    public LogicalOperatorDTO QueryOperator { get; set; } = LogicalOperatorDTO.And;

    /// <summary>
    /// Gets or sets additional (nested) filters, that will be 'ANDed' to this one, allowing for deeper filtering.
    /// </summary>
    /// <value>Additional (nested) filters.</value>
    [SwaggerSchema("Additional filters to further narrow down the search.", Nullable = false)]
    public IEnumerable<T> NestedFilters { get; set; } = new List<T>();
}
