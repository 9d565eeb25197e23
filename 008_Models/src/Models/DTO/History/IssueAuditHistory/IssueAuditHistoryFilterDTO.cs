namespace Obverel.ApiV2.Site.Models.DTO.History.IssueAuditHistory;

using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

/// <summary>
/// Class IssueAuditHistoryFilterDTO
/// </summary>
[SwaggerSchema("__AdvancedFilter")]
public class IssueAuditHistoryFilterDTO : AdvancedFilterDTO<IssueAuditHistoryFilterDTO> {

    /// <summary>
    /// Gets or sets the int filter.
    /// </summary>
    /// <value>The int criteria.</value>
    public IntCriteriaDTO Id { get; set; }

    /// <summary>
    /// Gets or sets the issue iid filter.
    /// </summary>
    /// <value>The issue iid criteria.</value>
    public IntCriteriaDTO IssueIid { get; set; }

    /// <summary>
    /// Gets or sets the type filter.
    /// </summary>
    /// <value>The type criteria.</value>
    public StringCriteriaDTO Type { get; set; }

    /// <summary>
    /// Gets or sets the old value filter.
    /// </summary>
    /// <value>The old value criteria.</value>
    public StringCriteriaDTO OldValue { get; set; }

    /// <summary>
    /// Gets or sets the new value filter.
    /// </summary>
    /// <value>The new value criteria.</value>
    public StringCriteriaDTO NewValue { get; set; }

    /// <summary>
    /// Gets or sets the user that modified the issue filter.
    /// </summary>
    /// <value>The user that modified the issue criteria.</value>
    public StringCriteriaDTO ModifiedBy { get; set; }

    /// <summary>
    /// Gets or sets the user iid that modified the issue criteria.
    /// </summary>
    /// <value>The user iid that modified the issue criteria.</value>
    public IntCriteriaDTO ModifiedByUserIid { get; set; }

    /// <summary>
    /// Gets or sets the modified date filter.
    /// </summary>
    /// <value>The modified date criteria.</value>
    public DateTimeCriteriaDTO ModifiedDate { get; set; }

}
