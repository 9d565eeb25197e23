/*
 * Declares a lookup of attachments by an integer source type and source id.
 */
using Obverel.Domain.Business.OutgoingEmail.Interfaces;
namespace Obverel.Services.Email.Outgoing.Business.Interfaces;

public interface IAttachmentsInteractor
{
    IEnumerable<IAttachment> GetAttachmentsBySource(int sourceType, int sourceId);
}
