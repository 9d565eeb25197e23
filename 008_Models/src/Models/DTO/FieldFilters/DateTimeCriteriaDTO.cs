namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters;

using global::System;
using global::System.Collections.Generic;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema(Description = "__Criteria", Required = [nameof(DateTimeCriteriaDTO.Type)])]
public class DateTimeCriteriaDTO {
    /// <summary>
    /// Gets or sets the values.
    /// </summary>
    /// <value>The values of this Criteria filter.</value>
    public List<DateTimeOffset> Values { get; set; }

    /// <summary>
    /// Gets or sets the type of DateTime match to be performed.
    /// <see cref="DateTimeMatchTypeDTO.Eq"/> to match.
    /// <see cref="DateTimeMatchTypeDTO.NotEq"/> to not match.
    /// <see cref="DateTimeMatchTypeDTO.Before"/> to match all values before the value.
    /// <see cref="DateTimeMatchTypeDTO.After"/> to match all values after the value.
    /// <see cref="DateTimeMatchTypeDTO.Between"/> to match values (not inclusive) between two.
    /// <see cref="DateTimeMatchTypeDTO.NotBetween"/> to not match values (not inclusive) between two.
    /// <see cref="DateTimeMatchTypeDTO.BetweenInclusive"/> to match values (inclusive) between two.
    /// <see cref="DateTimeMatchTypeDTO.NotBetweenInclusive"/> to not match values (inclusive) between two.
    /// <see cref="DateTimeMatchTypeDTO.Null"/> to match only when null
    /// <see cref="DateTimeMatchTypeDTO.NotNull"/> to not match when null
    /// </summary>
    /// <value>The type of DateTime match to be performed.</value>
    [SwaggerSchema(Nullable = false)]
    public DateTimeMatchTypeDTO? Type { get; set; }
}
