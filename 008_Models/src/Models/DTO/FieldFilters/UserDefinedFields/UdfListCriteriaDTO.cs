namespace Obverel.ApiV2.Site.Models.DTO.FieldFilters.UserDefinedFields;

using Swashbuckle.AspNetCore.Annotations;

/// <summary>
/// Class UdfListCriteriaDTO.
/// </summary>
[SwaggerSchema(Required = [nameof(UdfListCriteriaDTO.Iid), nameof(UdfListCriteriaDTO.Criteria)])]
public class UdfListCriteriaDTO {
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
    public IntCriteriaDTO Criteria { get; set; }

}
