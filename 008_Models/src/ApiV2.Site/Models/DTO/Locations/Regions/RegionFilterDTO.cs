using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Locations.Regions;

/// <summary>
/// This model represents filter parameters for fetching regions.
/// </summary>
[SwaggerSchema(Description = "__Filter")]
public class RegionFilterDTO : RegionPageAndSortDTO, IModifiedAuditFilter, ICreatedAuditFilter
{
    /// <summary>
    /// Filter by IID.
    /// </summary>
    public IntCriteriaDTO? Iid { get; set; }

    /// <summary>
    /// Filter by ID.
    /// </summary>
    public StringCriteriaDTO? Id { get; set; }

    /// <summary>
    /// Filter by name.
    /// </summary>
    public StringCriteriaDTO? Name { get; set; }

    /// <summary>
    /// Filter by created by user.
    /// </summary>
    public IntCriteriaDTO? CreatedByUserIid { get; set; }

    /// <summary>
    /// Filter by created date.
    /// </summary>
    public DateTimeCriteriaDTO? CreatedDate { get; set; }

    /// <summary>
    /// Filter by modified by user.
    /// </summary>
    public IntCriteriaDTO? ModifiedByUserIid { get; set; }

    /// <summary>
    /// Filter by modified date.
    /// </summary>
    public DateTimeCriteriaDTO? ModifiedDate { get; set; }
}
