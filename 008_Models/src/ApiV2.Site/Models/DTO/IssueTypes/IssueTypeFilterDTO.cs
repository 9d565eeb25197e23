using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.Interfaces;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.IssueTypes;

/// <summary>
/// This model represents the filtering criteria for issue types.
/// </summary>
[SwaggerSchema(Description = "__Filter")]
public class IssueTypeFilterDTO : IssueTypePageAndSortDTO, IModifiedAuditFilter, ICreatedAuditFilter
{
    /// <summary>
    /// Filter by IID.
    /// </summary>
    public IntCriteriaDTO? Iid { get; set; }

    /// <summary>
    /// Filter by name.
    /// </summary>
    public StringCriteriaDTO? Name { get; set; }

    /// <summary>
    /// Filter by display order.
    /// </summary>
    public FloatCriteriaDTO? DisplayOrder { get; set; }

    /// <summary>
    /// Filter by issue form.
    /// </summary>
    public IntCriteriaDTO? IssueFormIid { get; set; }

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

    /// <summary>
    /// Filter by active flag.
    /// </summary>
    public BooleanCriteriaDTO? IsActive { get; set; }

    /// <summary>
    /// Filter by tooltip is agent only flag.
    /// </summary>
    public BooleanCriteriaDTO? TooltipIsAgentOnly { get; set; }
}
