/*
 * Holds the issue id, the user ids involved and two flags for a submit notification. The class has
 * no logic.
 */
namespace Obverel.Domain.Models.Issue;

public class SubmitIssueNotificationRequest
{
    public int IssueIid { get; set; }
    public string? UserId { get; set; }
    public string? EnteredByUser { get; set; }
    public string? AssignedToUser { get; set; }
    public string? NextActionByUser { get; set; }
    public bool IsRecurringIssue { get; set; }
    public bool ShouldSuppressEmailNotifications { get; set; }
}
