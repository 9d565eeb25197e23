namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters;

using global::System;
using global::System.Collections.Generic;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema(Description = "__Criteria", Required = [nameof(DateOnlyCriteriaDTO.Type)])]
public class DateOnlyCriteriaDTO {
    /// <summary>
    /// Gets or sets the values.
    /// </summary>
    /// <value>The values of this Criteria filter.</value>
    public List<DateOnly> Values { get; set; }

    /// <summary>
    /// Gets or sets the type of DateOnly match to be performed.
    /// <see cref="DateOnlyMatchTypeDTO.Eq"/> to match.
    /// <see cref="DateOnlyMatchTypeDTO.NotEq"/> to not match.
    /// <see cref="DateOnlyMatchTypeDTO.Before"/> to match all values before the value.
    /// <see cref="DateOnlyMatchTypeDTO.After"/> to match all values after the value.
    /// <see cref="DateOnlyMatchTypeDTO.Between"/> to match values (not inclusive) between two.
    /// <see cref="DateOnlyMatchTypeDTO.NotBetween"/> to not match values (not inclusive) between two.
    /// <see cref="DateOnlyMatchTypeDTO.BetweenInclusive"/> to match values (inclusive) between two.
    /// <see cref="DateOnlyMatchTypeDTO.NotBetweenInclusive"/> to not match values (inclusive) between two.
    /// <see cref="DateOnlyMatchTypeDTO.Null"/> to match only when null
    /// <see cref="DateOnlyMatchTypeDTO.NotNull"/> to not match when null
    /// </summary>
    /// <value>The type of DateOnly match to be performed.</value>
    [SwaggerSchema(Nullable = false)]
    public DateOnlyMatchTypeDTO? Type { get; set; }
}
