/*
 * Holds the query criteria for issue tasks, with one typed filter per task column. Assigned-by,
 * assigned-to and completed-by users are matched through ReferencedEntityStringIdFilter, so they
 * compare string ids. Task groups and substatuses for each answer use ReferencedEntityIntIdFilter,
 * which mirrors ViewIssueTask, where users are ReferencedUser and the others are
 * ReferencedEntityIntId.
 */
using Obverel.Domain.Models.Filters;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Tasks;

namespace Obverel.Domain.Models.Issue.Tasks
{
    public class IssueTaskFilter : AdvancedFilter<IssueTaskFilter>
    {
        public IntFilter Iid { get; set; }
        public IntFilter IssueNumber { get; set; }
        public IntFilter PredefinedTaskIid { get; set; }
        public ReferencedEntityStringIdFilter AssignedByUser { get; set; }
        public ReferencedEntityStringIdFilter AssignedToUser { get; set; }
        public DateFilter AssignedDate { get; set; }
        public ReferencedEntityStringIdFilter CompletedByUser { get; set; }
        public DateFilter CompletedDate { get; set; }
        public StringFilter Text { get; set; }
        public StringFilter Note { get; set; }
        public DateFilter DueDate { get; set; }
        public IntFilter DisplayOrder { get; set; }
        /// <summary>
        /// DependencyOrder is filtered as a float because it is stored as a double on the task
        /// models.
        /// </summary>
        public FloatFilter DependencyOrder { get; set; }
        public IntFilter TimeNoteIid { get; set; }
        public StringFilter TimeNoteText { get; set; }
        /// <summary>
        /// The enum-valued columns use the generic EnumFilter over TaskType and TaskResponse from
        /// Obverel.Domain.Models.Tasks.
        /// </summary>
        public EnumFilter<TaskType> TaskType { get; set; }
        public EnumFilter<TaskResponse> Response { get; set; }
        public BooleanFilter CancelOnYes { get; set; }
        public BooleanFilter CancelOnNo { get; set; }
        public BooleanFilter CancelOnNA { get; set; }
        public ReferencedEntityIntIdFilter TaskGroupOnYes { get; set; }
        public ReferencedEntityIntIdFilter TaskGroupOnNo { get; set; }
        public ReferencedEntityIntIdFilter TaskGroupOnNA { get; set; }
        public BooleanFilter CloseOnYes { get; set; }
        public BooleanFilter CloseOnNo { get; set; }
        public BooleanFilter CloseOnNA { get; set; }
        public ReferencedEntityIntIdFilter SubStatusOnYes { get; set; }
        public ReferencedEntityIntIdFilter SubStatusOnNo { get; set; }
        public ReferencedEntityIntIdFilter SubStatusOnNA { get; set; }
    }
}
