/*
 * Contract for sending a mailbox's success emails, either for a newly created issue by number or
 * for an existing issue with its new note id.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.EmailNotifications;

public interface ISuccessNotificationProcessor
{
    Task SendSuccessEmailsForNewIssue(int mailboxId, int issueNbr, string userId);

    Task SendSuccessEmailsForExistingIssue(int mailboxId, ExistingIssue originalIssue, string userId, int noteId);
}
