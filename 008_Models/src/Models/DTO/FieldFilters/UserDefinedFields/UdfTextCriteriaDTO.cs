namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters.UserDefinedFields;

using Swashbuckle.AspNetCore.Annotations;

/// <summary>
/// Class UdfTextCriteriaDTO.
/// </summary>
[SwaggerSchema(Required = [nameof(UdfTextCriteriaDTO.Iid), nameof(UdfTextCriteriaDTO.Criteria)])]
public class UdfTextCriteriaDTO {
    /// <summary>
    /// Gets or sets the ID of the UDF to filter on.
    /// </summary>
    /// <value>The ID of the UDF to filter on.</value>
    [SwaggerSchema("__IID", Nullable = false)]
    public int Iid { get; set; }

    /// <summary>
    /// Gets or sets the criteria to filter on.
    /// </summary>
    /// <value>The criteria to filter on.</value>
    [SwaggerSchema(Nullable = false)]
    public StringCriteriaDTO Criteria { get; set; }
}
