namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters;

using global::System;
using global::System.Collections.Generic;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema(Description = "__Criteria", Required = [nameof(EnumCriteriaDTO<int>.Type)])]
public class EnumCriteriaDTO<T> {
    /// <summary>
    /// Gets or sets the values.
    /// </summary>
    /// <value>The values of this Criteria filter.</value>
    public List<T> Values { get; set; }

    /// <summary>
    /// Gets or sets the type of Enum match to be performed.
    /// <see cref="EnumMatchTypeDTO.Eq"/> to match.
    /// <see cref="EnumMatchTypeDTO.NotEq"/> to not match.
    /// </summary>
    /// <value>The type of Enum match to be performed.</value>
    [SwaggerSchema(Nullable = false)]
    public EnumMatchTypeDTO Type { get; set; }
}
