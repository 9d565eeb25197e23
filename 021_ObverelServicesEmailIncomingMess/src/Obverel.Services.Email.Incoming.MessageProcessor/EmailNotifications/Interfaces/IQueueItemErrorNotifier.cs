/*
 * Contract for sending an error message about a given queue item.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.EmailNotifications;

public interface IQueueItemErrorNotifier
{
    Task SendErrorForQueueItem(string error, QueueItem item);
}
