/*
 * Paged search of blocked attachments under a filter, keyed by a plain string user id.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;
namespace Obverel.Domain.Business.IncomingEmail.interfaces;

public interface IBlockedAttachmentsInteractor
{
    Task<PagedServiceLayerResponse<BlockedAttachment>> Search(BlockedAttachmentsFilter filter, string userId);
}
