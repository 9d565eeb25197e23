/*
 * Contract for processing the messages currently available in the queue.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor;

public interface IQueueProcessor
{
    Task ProcessAvailableMessages();
}
