/*
 * Holds the input for creating a task on an issue: its text, note, due date, ordering, type and
 * response. For each of the yes, no and NA answers it also holds whether to cancel or close, plus
 * optional task group and substatus ids.
 */
using Obverel.Domain.Models.Tasks;
using System;

namespace Obverel.Domain.Models.Issue.Tasks
{
    public class CreateIssueTask
    {
        public int? IssueNumber { get; set; }
        public int? AssignedToUserIid { get; set; }
        public string Text { get; set; }
        public string Note { get; set; }
        public DateTime? DueDate { get; set; }
        public int DisplayOrder { get; set; }
        /// <summary>
        /// DependencyOrder is a double, while DisplayOrder is a whole number.
        /// </summary>
        public double DependencyOrder { get; set; }
        public int? TimeNoteIid { get; set; }
        /// <summary>
        /// TaskType is nullable here, although ViewIssueTaskBase.TaskType is not, so a create
        /// request may leave it null.
        /// </summary>
        public TaskType? TaskType { get; set; }
        public TaskResponse Response { get; set; }
        public bool CancelOnYes { get; set; }
        public bool CancelOnNo { get; set; }
        public bool CancelOnNA { get; set; }
        public int? TaskGroupOnYesIid { get; set; }
        public int? TaskGroupOnNoIid { get; set; }
        public int? TaskGroupOnNAIid { get; set; }
        public bool CloseOnYes { get; set; }
        public bool CloseOnNo { get; set; }
        public bool CloseOnNA { get; set; }
        public int? SubStatusOnYesIid { get; set; }
        public int? SubStatusOnNoIid { get; set; }
        public int? SubStatusOnNAIid { get; set; }
    }
}
