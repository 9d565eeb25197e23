/*
 * Removes blocked attachments in bulk by id, for a string user id.
 */
using Obverel.Domain.Models;
namespace Obverel.Domain.Business.IncomingEmail.interfaces;

public interface IRemoveBlockedAttachmentInteractor
{
    Task<ServiceLayerResponse> Remove(IEnumerable<int> ids, string userId);
}
