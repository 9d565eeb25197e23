using Obverel.Services.Email.Incoming.Common;

namespace Obverel.Services.Email.Incoming.MessageProcessor.UserMapping;

public interface IUserMapper
{
    /// <summary>
    /// Attempts to get the User Entity for the Submitting (From) User of the Queue Item's Message.
    /// </summary>
    /// <param name="queueItem">Queue Item in Incoming Message Queue</param>
    /// <returns>Mapped submitting user</returns>
    Task<UserMapper.MappedUser> MapQueueItemToSubmittingUser(QueueItem queueItem,
        MailboxSettings mailboxSettings, int? issueNbr = null);

    Task<IList<UserMapper.MappedUser>> MapQueueItemToCcUsers(QueueItem queueItem,
        MailboxSettings mailboxSettings, int? issueNbr = null);
}
