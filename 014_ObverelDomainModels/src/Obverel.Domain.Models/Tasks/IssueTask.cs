/*
 * Represents one task attached to an issue, with its assignment, completion, scheduling and
 * response data. For each possible answer (yes, no or NA) it keeps separate settings: whether to
 * cancel, whether to close, which task group to apply and which substatus to set. The task group
 * and substatus keys are nullable ints.
 */
namespace Obverel.Domain.Models.Tasks;

public class IssueTask
{
    public int IssueTaskId { get; set; }
    public int IssueNumber { get; set; }
    public int TaskId { get; set; }
    public string? AssignedBy { get; set; }
    public int AssignedToIid { get; set; }
    public DateTime? AssignedDate { get; set; }
    public DateTime? CompletedDate { get; set; }
    public string? CompletedBy { get; set; }
    public string? TextTask { get; set; }
    public string? Note { get; set; }
    public DateTime? DueDate { get; set; }
    public int DisplayOrder { get; set; }
    /// <summary>
    /// DependencyOrder is a double here, whereas TaskGroupItem holds it as a float and DisplayOrder
    /// is an int.
    /// </summary>
    public double DependencyOrder { get; set; }
    public int? TimeNoteId { get; set; }                
    public TaskType TaskType { get; set; }
    public TaskResponse Response { get; set; }
    public bool CancelOnYes { get; set; }
    public bool CancelOnNo { get; set; }
    public bool CancelOnNA { get; set; }
    public int? TaskGroupOnYes { get; set; }
    public int? TaskGroupOnNo { get; set; }
    public int? TaskGroupOnNA { get; set; }
    public bool CloseOnYes { get; set; }
    public bool CloseOnNo { get; set; }
    public bool CloseOnNA { get; set; }
    public int? SubStatusOnYes { get; set; }
    public int? SubStatusOnNo { get; set; }
    public int? SubStatusOnNA { get; set; }
}
