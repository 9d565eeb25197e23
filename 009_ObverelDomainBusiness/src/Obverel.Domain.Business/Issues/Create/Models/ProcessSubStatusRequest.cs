/*
 * Request data for processing an issue's substatus, with flags that say whether the assignee, the
 * next action or a note also change in the same request.
 */
namespace Obverel.Domain.Business.Issues.Create.Models;
public class ProcessSubStatusRequest
{
    public int IssueNumber { get; set; }
    public int IssueTypeId { get; set; }
    public string SubmitterId { get; set; }
    public int? Substatus { get; set; }
    /// <summary>
    /// Defaults to Open when the caller does not set it.
    /// </summary>
    public RequestType RequestType { get; set; } = RequestType.Open;
    public bool IsAssignedBeingChanged { get; set; }
    public bool IsNextActionBeingChanged { get; set; }
    public bool IsNoteBeingAdded { get; set; }
}
