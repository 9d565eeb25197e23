using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverel.Domain.Common;

namespace Obverel.Services.Email.Incoming.Common
{
  /// <summary>
  /// Interacting with the queue tables, which are two mirrored tables. queue_working is a temporary table which
  /// should be empty after a clean shutdown. The queue_done is a table kept for up to 90 days after import completion
  /// to backup the inbound queue in case the email service needs to be reinstalled or something goes wrong. these do
  /// not display in the data maintenance web app. Mostly associated with QueueItems and QueueScans all async
  /// </summary>
  public interface IQueueRepository
  {
    /// <summary>Insert a new item into the queue_working table, passing a queueItem and an optional error message</summary>
    Task Append(QueueItem queueItem, string errorMessage);

    /// <summary>Find the next QI ready for processing</summary>
    Task<QueueItem> GetNextReadyQueueItem();

    /// <summary>Add an error status to a queue item</summary>
    Task SetErrorStatusMessage(QueueItem queueItem, string statusMessage);

    /// <summary>Add a success status to a queue item and designate its new associated issue number</summary>
    Task SetSuccessResults(QueueItem queueItem, string statusMessage, int issueNbr);

    /// <summary>Move item to done table, side effect: cleanup older than 90 days since they are ready</summary>
    Task CleanupOlderThan(DateTime cutoff);

    /// <summary>Turn Delayed to Ready (if expired) and Queued to Ready (if expired) and then return queued count</summary>
    Task<IEnumerable<QueueItemSummary>> GetQueueItemSummary();
  }
}
