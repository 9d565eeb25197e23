namespace Obverel.ApiV2.Site.Models.DTO.History.IssueAssignmentHistory;

using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

/// <summary>
/// Class IssueAssignmentHistoryFilterDTO
/// </summary>
[SwaggerSchema("__AdvancedFilter")]
public class IssueAssignmentHistoryFilterDTO : AdvancedFilterDTO<IssueAssignmentHistoryFilterDTO> {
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
    /// Gets or sets the assigned to id filter.
    /// </summary>
    /// <value>The assigned to id criteria .</value>
    public StringCriteriaDTO AssignedToId { get; set; }

    /// <summary>
    /// Gets or sets the assigned date filter.
    /// </summary>
    /// <value>The assigned date criteria.</value>
    public DateTimeCriteriaDTO AssignedDate { get; set; }

    /// <summary>
    /// Gets or sets the assigned by id filter.
    /// </summary>
    /// <value>The assigned by id criteria.</value>
    public StringCriteriaDTO AssignedById { get; set; }

    /// <summary>
    /// Gets or sets the type of auto assignment (round robin or load balance) filter.
    /// </summary>
    /// <value>The type of auto assignment (round robin or load balance).</value>
    public StringCriteriaDTO AutoAssignType { get; set; }
}
