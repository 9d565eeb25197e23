/*
 * Contract for choosing an issue type tree for a message subject under a mailbox's settings.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.IssueTypeMerge;

public interface IMailboxIssueTypeRetriever
{
    Task<IssueTypeTree> RetrieveIssueType(string subject, MailboxSettings mailboxSettings);
}
