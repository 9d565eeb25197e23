/*
 * Search criteria on substatus history entries. There is no Iid criteria, so filtering by
 * identifier goes through Id.
 */
namespace Obverel.ApiV2.Site.Models.DTO.History.IssueSubstatusHistory;

using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Swashbuckle.AspNetCore.Annotations;

[SwaggerSchema("__AdvancedFilter")]
public class IssueSubstatusHistoryFilterDTO : AdvancedFilterDTO<IssueSubstatusHistoryFilterDTO> {
    public IntCriteriaDTO Id { get; set; }

    public IntCriteriaDTO IssueIid { get; set; }

    public IntCriteriaDTO SubstatusIid { get; set; }

    public StringCriteriaDTO SubstatusName { get; set; }

    public BooleanCriteriaDTO ShouldPause { get; set; }

    public IntCriteriaDTO DurationMinutes { get; set; }

    /// <summary>
    /// Hours and days are doubles on the DTO, so they take float criteria, while minutes take int
    /// criteria.
    /// </summary>
    public FloatCriteriaDTO DurationHours { get; set; }

    public FloatCriteriaDTO DurationDays { get; set; }

    public StringCriteriaDTO ModifiedById { get; set; }

    public DateTimeCriteriaDTO ModifiedDate { get; set; }
}
