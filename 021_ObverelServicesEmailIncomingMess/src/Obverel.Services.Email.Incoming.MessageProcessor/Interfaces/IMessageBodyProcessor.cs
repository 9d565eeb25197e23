/*
 * Contract for producing text from a queue item's message: content prepared for an issue,
 * processed HTML, and a preamble, where the first and last also take mailbox settings.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor;

public interface IMessageBodyProcessor
{
    Task<string> PrepareMessageContentForIssue(MailboxSettings settings, QueueItem queueItem);

    Task<string> ProcessHtml(QueueItem queueItem);

    Task<string> GetMessagePreamble(MailboxSettings settings, QueueItem queueItem);
}
