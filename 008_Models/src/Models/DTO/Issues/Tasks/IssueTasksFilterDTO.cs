/*
 * Search criteria on issue tasks, with one criteria object per field, typed by the field's kind:
 * int, float, string, boolean, date-time and enum. Referenced users, task groups and substatuses
 * use entity criteria.
 */
using Obverel.ApiV2.Site.Models.DTO.FieldFilters;
using Obverel.ApiV2.Site.Models.DTO.Issues.ReferenceFilters;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Tasks;

/// <summary>
/// Criteria on the tasks of an issue.
/// </summary>
[SwaggerSchema("__AdvancedFilter")]
public class IssueTasksFilterDTO : AdvancedFilterDTO<IssueTasksFilterDTO>
{
    /// <summary>
    /// The identifier is filtered as Iid, while IssueTaskDTO exposes it as Id.
    /// </summary>
    public IntCriteriaDTO Iid { get; set; }
    public IntCriteriaDTO IssueNumber { get; set; }
    public IntCriteriaDTO PredefinedTaskIid { get; set; }
    /// <summary>
    /// User references are matched through user entity criteria rather than on raw string ids.
    /// </summary>
    public UserEntityCriteriaDTO AssignedByUser { get; set; }
    public UserEntityCriteriaDTO AssignedToUser { get; set; }
    public DateTimeCriteriaDTO AssignedDate { get; set; }
    public UserEntityCriteriaDTO CompletedByUser { get; set; }
    public DateTimeCriteriaDTO CompletedDate { get; set; }
    public StringCriteriaDTO Text { get; set; }
    public StringCriteriaDTO Note { get; set; }
    /// <summary>
    /// DueDate is a DateOnly on the DTO but is filtered with date-time criteria.
    /// </summary>
    public DateTimeCriteriaDTO DueDate { get; set; }
    public IntCriteriaDTO DisplayOrder { get; set; }
    public FloatCriteriaDTO DependencyOrder { get; set; }
    public IntCriteriaDTO TimeNoteIid { get; set; }
    /// <summary>
    /// TimeNoteText has no counterpart in IssueTaskDTO, which carries only TimeNoteIid.
    /// </summary>
    public StringCriteriaDTO TimeNoteText { get; set; }
    /// <summary>
    /// The enum criteria are typed by the same TaskType and TaskResponse enums that the DTO uses.
    /// </summary>
    public EnumCriteriaDTO<TaskType> TaskType { get; set; }
    public EnumCriteriaDTO<TaskResponse> Response { get; set; }
    public BooleanCriteriaDTO CancelOnYes { get; set; }
    public BooleanCriteriaDTO CancelOnNo { get; set; }
    public BooleanCriteriaDTO CancelOnNA { get; set; }
    public TaskGroupEntityCriteriaDTO TaskGroupOnYes { get; set; }
    public TaskGroupEntityCriteriaDTO TaskGroupOnNo { get; set; }
    public TaskGroupEntityCriteriaDTO TaskGroupOnNA { get; set; }
    public BooleanCriteriaDTO CloseOnYes { get; set; }
    public BooleanCriteriaDTO CloseOnNo { get; set; }
    public BooleanCriteriaDTO CloseOnNA { get; set; }
    public SubStatusEntityCriteriaDTO SubStatusOnYes { get; set; }
    public SubStatusEntityCriteriaDTO SubStatusOnNo { get; set; }
    public SubStatusEntityCriteriaDTO SubStatusOnNA { get; set; }
}
