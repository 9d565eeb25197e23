/*
 * Contract for reducing a message's attachments to the ones allowed under a mailbox's settings.
 */
using Obverel.Services.Email.Incoming.Common;

namespace Obverel.Services.Email.Incoming.MessageProcessor.BlockedAttachments;

public interface IAttachmentFilter
{
    Task<IEnumerable<Attachment>> FilterAttachments(ICollection<Attachment> foundAttachments, MailboxSettings mailboxSettings);
}
