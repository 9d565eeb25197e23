namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters;

using global::System;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema(Description = "__Criteria", Required = [nameof(BooleanCriteriaDTO.Type)])]
public class BooleanCriteriaDTO {
    /// <summary>
    /// Gets or sets the type of Boolean match to be performed.
    /// <see cref="BooleanMatchTypeDTO.Eq"/> to match.
    /// <see cref="BooleanMatchTypeDTO.NotEq"/> to not match.
    /// <see cref="BooleanMatchTypeDTO.Null"/> to match only when null
    /// <see cref="BooleanMatchTypeDTO.NotNull"/> to not match when null
    /// </summary>
    /// <value>The type of Boolean match to be performed.</value>
    [SwaggerSchema(Nullable = false)]
    public BooleanMatchTypeDTO? Type { get; set; }
}
