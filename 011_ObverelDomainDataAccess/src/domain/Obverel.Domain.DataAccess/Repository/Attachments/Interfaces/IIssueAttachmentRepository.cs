/*
 * Declares issue attachment storage on the privateable models: fetch, paged search, create,
 * privacy toggling, delete, storing a file hash with its version, and shared-file reference
 * checks. It also manages unauthenticated access ids: generating them, checking recent emailing,
 * and removing expired ones.
 */
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.Models;

namespace Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;

public interface IIssueAttachmentRepository
{
    Task<PrivateableQueriedAttachment> GetAttachment(PrivateableAttachmentFilter filter);
    Task<Paged<PrivateableQueriedAttachment>> Search(PrivateableAttachmentFilter filter);
    Task<int> Create(CreatePrivateableAttachment attachment, string initiatingUserId);
    Task SetAttachmentVisibility(int attachmentId, bool isPrivate, string initiatingUserId);
    Task Delete(int attachmentId);
    Task UpdateHash(int attachmentId, string fileHash, int fileHashVersion);
    Task<bool> IsSharedAttachmentFileReferenced(string fileName);
    Task<bool> WasUnauthenticatedLinkEmailedWithinDays(int attachmentId, int withinDays, Guid unauthenticatedAccessId);
    /// <summary>
    /// Returns tuples that pair each generated access Guid with its attachment id.
    /// </summary>
    Task<IEnumerable<(Guid AccessId, int AttachmentId)>> GenerateUnauthenticatedAccessIdsForPublicAttachments(int entityId, string initiatingUserId);
    Task RemoveIssueAttachmentsEmailedAsUnauthenticatedPastDaysToRemainUnauthenticated(int daysToRemainUnauthenticated);
}
