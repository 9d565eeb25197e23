namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters;

using global::System;
using global::System.Collections.Generic;
using Obverel.Domain.Models.Filters.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema(Description = "__Criteria", Required = [nameof(IntCriteriaDTO.Type)])]
public class IntCriteriaDTO {
    /// <summary>
    /// Gets or sets the values.
    /// </summary>
    /// <value>The values of this Criteria filter.</value>
    public List<int> Values { get; set; }

    /// <summary>
    /// Gets or sets the type of int match to be performed.
    /// <see cref="IntMatchTypeDTO.Eq"/> to match.
    /// <see cref="IntMatchTypeDTO.NotEq"/> to not match.
    /// <see cref="IntMatchTypeDTO.Less"/> to match all values before the value.
    /// <see cref="IntMatchTypeDTO.LessEq"/> to match <see cref="IntMatchType.Less"/> or <see cref="IntMatchType.Eq"/>.
    /// <see cref="IntMatchTypeDTO.Greater"/> to match all values after the value.
    /// <see cref="IntMatchTypeDTO.GreaterEq"/> to match <see cref="IntMatchType.Greater"/> or <see cref="IntMatchType.Eq"/>.
    /// <see cref="IntMatchTypeDTO.Between"/> to match values (not inclusive) between two.
    /// <see cref="IntMatchTypeDTO.NotBetween"/> to not match values (not inclusive) between two.
    /// <see cref="IntMatchTypeDTO.BetweenInclusive"/> to match values (inclusive) between two.
    /// <see cref="IntMatchTypeDTO.NotBetweenInclusive"/> to not match values (inclusive) between two.
    /// <see cref="IntMatchTypeDTO.Null"/> to match only when null
    /// <see cref="IntMatchTypeDTO.NotNull"/> to not match when null
    /// </summary>
    /// <value>The type of int match to be performed.</value>
    [SwaggerSchema(Nullable = false)]
    public IntMatchTypeDTO Type { get; set; }
}
