/*
 * Extends the generic SQL repository with incoming message queue reads. These cover filtered and
 * sorted pages of queue items, one item's history and content, attachments for several item ids,
 * counts that match the same filter, and adding a retry by string id.
 */
using Obverel.Domain.Models;

namespace Obverel.Domain.DataAccess.Infrastructure.Interfaces;
public interface IIncomingMessageQueueRepository : IGenericRepository
{
    Task<bool> AddRetryForQueueItem(string id);

    Task<IEnumerable<IncomingMessageQueueAndStatus>> GetFilteredQueueItems(int page, int pageSize, Repository.QueueLogFilteringData queueLogFilteringData, Repository.SortingData sortingData);
    Task<IEnumerable<IncomingMessageQueueAndStatus>> GetQueueItemHistory(int page, int pageSize, Repository.SortingData sortingData, Guid id);
    Task<IEnumerable<QueueItemAttachment>> GetAttachmentsForQueueItem(Guid[] id);
    Task<IncomingMessageQueueAndStatus> GetQueueItemContent(Guid id);
    Task<long> GetCount(Repository.QueueLogFilteringData queueLogFilteringData);
    Task<long> GetCountForSpecificItem(Guid? id);
}
