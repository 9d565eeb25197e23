/*
 * Read-only API shape of one issue task. It holds the task's issue, text and note, its dates and
 * ordering, its type and response, and the users it references. For each of the Yes, No and NA
 * outcomes it also has a cancel flag, a close flag, a task group and a substatus.
 */
using System;
using Swashbuckle.AspNetCore.Annotations;

namespace Obverel.ApiV2.Site.Models.DTO.Issues.Tasks;

/// <summary>
/// A task of an issue.
/// </summary>
[SwaggerSchema(Description = "__Readonly_Model")]
public class IssueTaskDTO
{
    /// <summary>
    /// Unlike DTOs that have a separate Iid, here Id itself carries the IID schema annotation.
    /// </summary>
    [SwaggerSchema("__IID", ReadOnly = true, Nullable = false)]
    public int Id { get; set; }
    public int IssueNumber { get; set; }
    public int? PredefinedTaskIid { get; set; }
    public DateTime? AssignedDate { get; set; }
    public DateTime? CompletedDate { get; set; }
    public string Text { get; set; }
    public string Note { get; set; }
    /// <summary>
    /// DueDate is a date without a time, while the assigned and completed dates are full DateTime
    /// values.
    /// </summary>
    public DateOnly? DueDate { get; set; }
    public int DisplayOrder { get; set; }
    public double DependencyOrder { get; set; }
    public int? TimeNoteIid { get; set; }
    public TaskType TaskType { get; set; }
    public TaskResponse Response { get; set; }
    public bool CancelOnYes { get; set; }
    public bool CancelOnNo { get; set; }
    public bool CancelOnNA { get; set; }
    public bool CloseOnYes { get; set; }
    public bool CloseOnNo { get; set; }
    public bool CloseOnNA { get; set; }
    public ReferencedEntityStringIdDTO AssignedByUser { get; set; }
    public ReferencedEntityStringIdDTO AssignedToUser { get; set; }
    public ReferencedEntityStringIdDTO CompletedByUser { get; set; }
    public ReferencedEntityIntIdDTO TaskGroupOnYes { get; set; }
    public ReferencedEntityIntIdDTO TaskGroupOnNo { get; set; }
    public ReferencedEntityIntIdDTO TaskGroupOnNA { get; set; }
    public ReferencedEntityIntIdDTO SubStatusOnYes { get; set; }
    public ReferencedEntityIntIdDTO SubStatusOnNo { get; set; }
    public ReferencedEntityIntIdDTO SubStatusOnNA { get; set; }
}
