/*
 * Queues outgoing email: direct notifications, return addresses for a mailbox and issue, and
 * emails built for new issues, updates and tasks, plus a submitter-notify check.
 */
namespace Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;

public interface IOutgoingEmailQueueRepository
{
    Task AddQueueNotification(string toUserId, string email, string subject, string message);
    Task InsertReturnAddresses(int mailboxID, int issueNbr);
    Task<bool> IsNotifySubmitterEnabled();
    Task BuildEmailForNewIssue(string userID, int issueNbr, string emailEvent);
    /// <summary>
    /// noteId is 0 when no note is given.
    /// </summary>
    Task BuildEmailForIssueUpdate(string userId, int issueNumber, string action, int noteId = 0);
    Task BuildEmailForIssueTasks(string userId, int issueNumber);
}
