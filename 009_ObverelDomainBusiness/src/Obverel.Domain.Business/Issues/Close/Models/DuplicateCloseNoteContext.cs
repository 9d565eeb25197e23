namespace Obverel.Domain.Business.Issues.Close.Models;

/// <summary>
/// The values the parent and child notes of a duplicate close are written from.
/// </summary>
public class DuplicateCloseNoteContext
{
    public int ParentIssueNumber { get; set; }
    public int ChildIssueNumber { get; set; }
    public string InitiatingUserDisplayName { get; set; }
    public string Subject { get; set; }
    public string Description { get; set; }
}
