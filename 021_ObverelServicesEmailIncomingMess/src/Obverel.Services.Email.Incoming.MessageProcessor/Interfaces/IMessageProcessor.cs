namespace Obverel.Services.Email.Incoming.MessageProcessor;

public interface IMessageProcessor
{
    /// <summary>
    /// Process a single queue item
    /// </summary>
    /// <returns>Tuple of Status (string), IssueNbr (int)</returns>
    Task<(string resultMessage, int issueNbr)> ProcessSingleMessage(QueueItem queueItem);
}
