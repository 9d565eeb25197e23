/*
 * Search criteria on next action history entries, with one criteria object per filterable field,
 * typed by the field's kind: int, string or date-time.
 */
namespace Obverel.ApiV2.Site.Models.DTO.History.IssueNextActionHistory;

using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema("__AdvancedFilter")]
public class IssueNextActionHistoryFilterDTO : AdvancedFilterDTO<IssueNextActionHistoryFilterDTO> {
    public IntCriteriaDTO Id { get; set; }

    public IntCriteriaDTO IssueIid { get; set; }

    public StringCriteriaDTO AssignedToId { get; set; }

    public DateTimeCriteriaDTO AssignedDate { get; set; }

    public StringCriteriaDTO AssignedById { get; set; }
}
