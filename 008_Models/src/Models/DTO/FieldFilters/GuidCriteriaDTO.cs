namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters;

using global::System;
using global::System.Collections.Generic;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema(Description = "__Criteria", Required = [nameof(GuidCriteriaDTO.Type)])]
public class GuidCriteriaDTO {
    /// <summary>
    /// Gets or sets the values.
    /// </summary>
    /// <value>The values of this Criteria filter.</value>
    public List<Guid> Values { get; set; }

    /// <summary>
    /// Gets or sets the type of Guid match to be performed.
    /// <see cref="GuidMatchTypeDTO.Eq"/> to match.
    /// <see cref="GuidMatchTypeDTO.NotEq"/> to not match.
    /// <see cref="GuidMatchTypeDTO.Null"/> to match only when null
    /// <see cref="GuidMatchTypeDTO.NotNull"/> to not match when null
    /// </summary>
    /// <value>The type of Guid match to be performed.</value>
    [SwaggerSchema(Nullable = false)]
    public GuidMatchTypeDTO Type { get; set; }
}
