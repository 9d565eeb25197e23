/*
 * Defines read models for an issue task. The base class holds the task's scalar data, and the
 * derived class adds the referenced users plus the task groups and substatuses for the yes, no and
 * NA answers.
 */
using Obverel.Domain.Models.Tasks;
using Obverel.Domain.Models.User;
using System;

namespace Obverel.Domain.Models.Issue.Tasks
{
    /// <summary>
    /// Unlike CreateIssueTask, the base carries no task group or substatus ids; those appear only
    /// as referenced entities on ViewIssueTask.
    /// </summary>
    public class ViewIssueTaskBase
    {
        //
        // Summary:
        //     IssuesTasksID
        public int Iid { get; set; }
        //
        // Summary:
        //     Modified from legacy property "IssueNbr"
        public int IssueNumber { get; set; }
        //
        // Summary:
        //     PredefinedTasksID
        public int? PredefinedTaskIid { get; set; }
        /// <summary>
        /// AssignedDate and CompletedDate are nullable, so a task that is not yet assigned or
        /// completed can hold null in them.
        /// </summary>
        public DateTime? AssignedDate { get; set; }
        public DateTime? CompletedDate { get; set; }
        public string Text { get; set; }
        public string Note { get; set; }
        public DateTime? DueDate { get; set; }
        public int DisplayOrder { get; set; }
        /// <summary>
        /// This is a double, matching CreateIssueTask and the FloatFilter in IssueTaskFilter.
        /// </summary>
        public double DependencyOrder { get; set; }
        //
        // Summary:
        //     NoteID used for time noted in Obverel
        public int? TimeNoteIid { get; set; }
        /// <summary>
        /// This is non-nullable, unlike CreateIssueTask.TaskType, so an unset value reads as the
        /// enum's zero value.
        /// </summary>
        public TaskType TaskType { get; set; }
        public TaskResponse Response { get; set; }
        public bool CancelOnYes { get; set; }
        public bool CancelOnNo { get; set; }
        public bool CancelOnNA { get; set; }
        public bool CloseOnYes { get; set; }
        public bool CloseOnNo { get; set; }
        public bool CloseOnNA { get; set; }
    }

    /// <summary>
    /// Each added property is a reference type, so it reads null when the user or entity is not
    /// set.
    /// </summary>
    public class ViewIssueTask : ViewIssueTaskBase
    {
        public ReferencedUser AssignedByUser { get; set; }
        public ReferencedUser AssignedToUser { get; set; }
        public ReferencedUser CompletedByUser { get; set; }
        public ReferencedEntityIntId TaskGroupOnYes { get; set; }
        public ReferencedEntityIntId TaskGroupOnNo { get; set; }
        public ReferencedEntityIntId TaskGroupOnNA { get; set; }
        public ReferencedEntityIntId SubStatusOnYes { get; set; }
        public ReferencedEntityIntId SubStatusOnNo { get; set; }
        public ReferencedEntityIntId SubStatusOnNA { get; set; }
    }
}
