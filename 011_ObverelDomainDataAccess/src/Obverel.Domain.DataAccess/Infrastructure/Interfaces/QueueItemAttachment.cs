/*
 * Immutable pair that links an attachment name to its queue item's Guid; both values are set once
 * in the constructor.
 */
namespace Obverel.Domain.DataAccess.Infrastructure.Interfaces;

public class QueueItemAttachment
{
    public QueueItemAttachment(Guid queueItemId, string attachmentName)
    {
        QueueItemId = queueItemId;
        AttachmentName = attachmentName;
    }

    public Guid QueueItemId { get; }
    public string AttachmentName { get; }
}
