/*
 * Combines the issue filter with issue sort options for paged advanced queries and adds switches
 * for optional parts of each returned issue.
 */
using Swashbuckle.AspNetCore.Annotations;
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;

namespace Obverel.ApiV2.Site.Models.DTO.Issues;

[SwaggerSchema("__AdvancedFilter_PageAndSort")]
public class IssuePageAndSortDTO : AdvancedFilterPageAndSortDTO<IssueFilterDTO, IssueSortOptionsDTO>
{
    /// <summary>
    /// Starts as a fresh instance, so when no include options are sent every flag reads false.
    /// </summary>
    public IssueIncludeProperties IncludeProperties { get; set; } = new IssueIncludeProperties();
}

[SwaggerSchema("__IncludeProperties", Nullable = true)]
public class IssueIncludeProperties
{
    [SwaggerSchema("Include the description with each issue", Nullable = true)]
    public bool IncludeDescription { get; set; }
    
    [SwaggerSchema("Include the list of assets with each issue", Nullable = true)]
    public bool IncludeAssets { get; set; }
    
    [SwaggerSchema("Include all udfs with each issue", Nullable = true)]
    public bool IncludeUdfs { get; set; }
}
