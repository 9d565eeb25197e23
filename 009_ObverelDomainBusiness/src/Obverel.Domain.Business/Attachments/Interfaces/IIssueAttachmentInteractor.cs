/*
 * Declares issue attachment operations, each taking the initiating user's ids. It covers
 * uploading, listing, deleting, toggling private visibility, blocking and unblocking attachments,
 * and fetching streams or previews. Upload returns a paged response of queried attachments that
 * carry a private flag. A separate listing returns public attachments for unauthenticated views.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;

namespace Obverel.Domain.Business.Attachments.Interfaces;

public interface IIssueAttachmentInteractor {
    Task<PagedServiceLayerResponse<PrivateableQueriedAttachment>> UploadAttachments(
        IEnumerable<FileAttachment> files, PrivateableAttachmentInput attachmentInput, IUserIds initiatingUser);

    Task<ServiceLayerResponse<IEnumerable<BlockablePrivateableViewAttachment>>>
        GetAttachments(int entityId, IUserIds initiatingUser);

    Task<ServiceLayerResponse<IEnumerable<UnauthenticatedBlockablePrivateableViewAttachment>>>
        GetPublicAttachmentsAsUnauthenticated(int entityId, IUserIds initiatingUser);

    Task<ServiceLayerResponse> DeleteAttachment(int attachmentId, IUserIds initiatingUser);

    Task<ServiceLayerResponse> SetAttachmentVisibility(int attachmentId, bool isPrivate, IUserIds initiatingUser);

    /// <summary>
    /// Takes both the issue number and the attachment id, and unauthenticatedAccessId is nullable,
    /// so a caller may pass null for it.
    /// </summary>
    Task<ServiceLayerResponse<GetIssueAttachmentStreamResponse>> GetAttachmentStream(
        int issueNumber, int attachmentId, IUserIds initiatingUser, Guid? unauthenticatedAccessId);

    /// <summary>
    /// Returns the preview as an unnamed tuple of bytes and a string.
    /// </summary>
    Task<ServiceLayerResponse<(byte[], string)>> GetAttachmentPreview(
        int attachmentId, IUserIds initiatingUser);

    Task<ServiceLayerResponse> BlockAttachment(int attachmentId, IUserIds initiatingUser);

    Task<ServiceLayerResponse> UnblockAttachment(int attachmentId, IUserIds initiatingUser);
}
