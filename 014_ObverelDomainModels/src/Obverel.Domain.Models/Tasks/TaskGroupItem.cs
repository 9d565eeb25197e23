/*
 * Flattens one task within a task group into a single row. The row holds the group's id,
 * description and display order, the task's text, note, due date and ordering, the assignment
 * names and ids, the completion date and a TaskCount. For each answer (yes, no or NA) it carries
 * the cancel and close flags, the follow-up task group id and description, and the substatus id
 * and name, pairing each id with its display text.
 */
namespace Obverel.Domain.Models.Tasks;

public class TaskGroupItem
{
    public int Id { get; set; }
    public int TaskGroupId { get; set; }
    public string? TaskGroupDescription { get; set; }
    public double TaskGroupDisplayOrder { get; set; }
    public string? TaskType { get; set; }
    public bool CancelOnYes { get; set; }
    public bool CancelOnNo { get; set; }
    public bool CancelOnNa { get; set; }
    /// <summary>
    /// These are non-nullable ints, unlike IssueTask's nullable branch keys, so an unassigned
    /// branch reads as 0.
    /// </summary>
    public int TaskGroupIdOnYes { get; set; }
    public int TaskGroupIdOnNo { get; set; }
    public int TaskGroupIdOnNa { get; set; }
    public string? TaskGroupDescriptionOnYes { get; set; }
    public string? TaskGroupDescriptionOnNo { get; set; }
    public string? TaskGroupDescriptionOnNa { get; set; }
    public bool CloseOnYes { get; set; }
    public bool CloseOnNo { get; set; }
    public bool CloseOnNa { get; set; }
    public int SubStatusIdOnYes { get; set; }
    public int SubStatusIdOnNo { get; set; }
    public int SubStatusIdOnNa { get; set; }
    public string? SubStatusOnYesName { get; set; }
    public string? SubStatusOnNoName { get; set; }
    public string? SubStatusOnNaName { get; set; }
    public int TaskId { get; set; }
    public string? Task { get; set; }
    public string? TextTask { get; set; }
    public string? Note { get; set; }
    public DateTime? DueDate { get; set; }
    public int DisplayOrder { get; set; }
    /// <summary>
    /// This is a float here, while IssueTask and CreateTaskGroup use double for DependencyOrder.
    /// </summary>
    public float DependencyOrder { get; set; }
    public string? AssignedByName { get; set; }
    public string? AssignedToName { get; set; }
    public DateTime? AssignedDate { get; set; }
    public DateTime? CompletedDate { get; set; }
    public string? AssignedById { get; set; }
    public string? AssignedToId { get; set; }
    public int TaskCount { get; set; }
}
