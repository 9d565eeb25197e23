/*
 * Contract for applying a queue item to an existing issue, returning the issue number or null,
 * whether the issue was closed, and the note id.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor;

public interface IExistingIssueProcess
{
    Task<(int? issueNbr, bool wasIssueClosed, int noteId)> TryProcessingIssueUpdate(QueueItem queueItem,
        MailboxSettings mailboxSettings, string initiatingUserId, ExistingIssue issue);
}
