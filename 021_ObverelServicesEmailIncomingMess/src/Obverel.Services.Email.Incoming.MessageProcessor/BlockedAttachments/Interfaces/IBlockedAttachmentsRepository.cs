/*
 * Contract for loading the stored hash strings of blocked attachments.
 */
namespace Obverel.Services.Email.Incoming.MessageProcessor.BlockedAttachments;

public interface IBlockedAttachmentsRepository
{
    Task<IEnumerable<string>> GetBlockedAttachmentHashes();
}
