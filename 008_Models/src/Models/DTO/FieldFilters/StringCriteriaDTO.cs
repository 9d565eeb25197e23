namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters;

using global::System.Collections.Generic;
using Obverel.Domain.Models.Filters.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema(Description = "__Criteria", Required = [nameof(StringCriteriaDTO.Type)])]
public class StringCriteriaDTO {
    /// <summary>
    /// Gets or sets the values.
    /// </summary>
    /// <value>The values of this Criteria filter.</value>
    public List<string> Values { get; set; }

    /// <summary>
    /// Gets or sets the type of string match to be performed.
    /// <see cref="StringMatchTypeDTO.Eq"/> to match.
    /// <see cref="StringMatchTypeDTO.NotEq"/> to not match.
    /// <see cref="StringMatchTypeDTO.Contains"/> to match values that contain the value.
    /// <see cref="StringMatchTypeDTO.NotContains"/> to match values that do not contain the value.
    /// <see cref="StringMatchTypeDTO.StartsWith"/> to match values that start with the value.
    /// <see cref="StringMatchTypeDTO.NotStartsWith"/> to match values that do not start with the value.
    /// <see cref="StringMatchTypeDTO.Empty"/> to match only when empty
    /// <see cref="StringMatchTypeDTO.NotEmpty"/> to not match when empty
    /// </summary>
    /// <value>The type of string match to be performed.</value>
    public StringMatchTypeDTO Type { get; set; }
}
