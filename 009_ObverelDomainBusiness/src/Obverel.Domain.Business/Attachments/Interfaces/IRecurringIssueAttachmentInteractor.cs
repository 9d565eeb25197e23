/*
 * Declares attachment operations for recurring issues. They mirror the issue attachment contract
 * but have no blocking, no unauthenticated access and no paged upload result.
 */
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;

namespace Obverel.Domain.Business.Attachments.Interfaces;

public interface IRecurringIssueAttachmentInteractor {
    /// <summary>
    /// Upload returns only a plain service-layer response, with no list of the saved attachments.
    /// </summary>
    Task<ServiceLayerResponse> UploadAttachments(
        IEnumerable<FileAttachment> files, PrivateableAttachmentInput attachmentInput, IUserIds initiatingUser);

    Task<ServiceLayerResponse<IEnumerable<PrivateableViewAttachment>>>
        GetAttachments(int entityId, IUserIds initiatingUser);

    Task<ServiceLayerResponse> DeleteAttachment(int attachmentId, IUserIds initiatingUser);

    Task<ServiceLayerResponse> SetAttachmentVisibility(int attachmentId, bool isPrivate, IUserIds initiatingUser);

    Task<ServiceLayerResponse<(byte[], string)>> GetAttachmentPreview(int attachmentId, IUserIds initiatingUser);

    /// <summary>
    /// Needs both the issue number and the attachment id to resolve the stream.
    /// </summary>
    Task<ServiceLayerResponse<GetAttachmentStreamResponse>> GetAttachmentStream(
        int issueNumber, int attachmentId, IUserIds initiatingUser);
}
