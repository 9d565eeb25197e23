/*
 * Declares quick pick attachment storage on the privateable models: fetch and paged search by
 * filter, listing by entity id, create returning an int id, privacy toggling, delete without a
 * user id, and a shared-file reference check.
 */
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.Models;

namespace Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;

public interface IQuickPickAttachmentRepository
{
    Task<PrivateableQueriedAttachment> GetAttachment(PrivateableAttachmentFilter filter);
    Task<IEnumerable<PrivateableQueriedAttachment>> GetAttachments(int entityId);
    Task<Paged<PrivateableQueriedAttachment>> Search(PrivateableAttachmentFilter filter);
    Task<int> Create(CreatePrivateableAttachment attachment, string initiatingUserId);
    Task SetAttachmentVisibility(int attachmentId, bool isPrivate, string initiatingUserId);
    Task Delete(int attachmentId);
    Task<bool> IsSharedAttachmentFileReferenced(string fileName);
}
