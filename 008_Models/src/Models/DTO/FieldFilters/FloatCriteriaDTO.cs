namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters;

using global::System.Collections.Generic;
using Obverel.Domain.Models.Filters.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema(Description = "__Criteria", Required = [nameof(FloatCriteriaDTO.Type)])]
public class FloatCriteriaDTO {
    /// <summary>
    /// Gets or sets the values.
    /// </summary>
    /// <value>The values of this Criteria filter.</value>
    public List<double> Values { get; set; }

    /// <summary>
    /// Gets or sets the type of float match to be performed.
    /// <see cref="FloatMatchType.Eq"/> to match.
    /// <see cref="FloatMatchType.NotEq"/> to not match.
    /// <see cref="FloatMatchType.Less"/> to match all values before the value.
    /// <see cref="FloatMatchType.LessEq"/> to match <see cref="FloatMatchType.Less"/> or <see cref="FloatMatchType.Eq"/>.
    /// <see cref="FloatMatchType.Greater"/> to match all values after the value.
    /// <see cref="FloatMatchType.GreaterEq"/> to match <see cref="FloatMatchType.Greater"/> or <see cref="FloatMatchType.Eq"/>.
    /// <see cref="FloatMatchType.Between"/> to match values (not inclusive) between two.
    /// <see cref="FloatMatchType.NotBetween"/> to not match values (not inclusive) between two.
    /// <see cref="FloatMatchType.BetweenInclusive"/> to match values (inclusive) between two.
    /// <see cref="FloatMatchType.NotBetweenInclusive"/> to not match values (inclusive) between two.
    /// </summary>
    /// <value>The type of float match to be performed.</value>
    [SwaggerSchema(Nullable = false)]
    public FloatMatchType Type { get; set; }
}
