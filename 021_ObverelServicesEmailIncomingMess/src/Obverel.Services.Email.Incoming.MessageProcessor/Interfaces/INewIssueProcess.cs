using Obverel.Domain.DataAccess.Models.Legacy.Users;

namespace Obverel.Services.Email.Incoming.MessageProcessor;

public interface INewIssueProcess
{
    Task<(int? issueNbr, bool issueIsClosed)> CreateNewIssueFromMessage(QueueItem queueItem,
        MailboxSettings mailboxSettings, IemUser? submittingIemUser);
}
