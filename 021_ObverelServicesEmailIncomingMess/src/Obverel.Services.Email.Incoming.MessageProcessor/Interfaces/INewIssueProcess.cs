/*
 * Contract for creating an issue from a queue item, returning the new number or null and whether
 * it should close, where the submitting user may be null.
 */
using Obverel.Domain.DataAccess.Models.Legacy.Users;

namespace Obverel.Services.Email.Incoming.MessageProcessor;

public interface INewIssueProcess
{
    Task<(int? NewIssueNbr, bool IssueShouldClose)> CreateNewIssueFromMessage(QueueItem queueItem,
        MailboxSettings mailboxSettings, IemUser? submittingIemUser);
}
