/*
 * Contract for finding the quick pick for a message subject under a mailbox's settings, where null
 * means none applies.
 */
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories;

namespace Obverel.Services.Email.Incoming.MessageProcessor.QuickPickMerge;

public interface IMailboxQuickPickRetriever
{
    Task<QuickPick?> RetrieveQuickPick(string subject, MailboxSettings mailboxSettings);
}
