/*
 * Declares attachment handling that is generic over an attachment type. It covers saving embedded
 * images, fetching a thumbnail or a stored file name by attachment id, and saving uploaded files
 * with attachment input for a user.
 */
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;

namespace Obverel.Domain.Business.Attachments.Interfaces;

public interface IGenericAttachmentInteractor<AttachmentType> {
    Task<FileSaveResult> SaveEmbeddedImage(FileAttachment file);

    Task<(byte[] Content, string FileName)> GetThumbnailForAttachment(int attachmentId);

    Task<string> GetAttachmentFileName(int attachmentId);

    /// <summary>
    /// The initiating user is a plain id string rather than IUserIds, and the response carries a
    /// sequence of strings.
    /// </summary>
    Task<ServiceLayerResponse<IEnumerable<string>>> SaveUploadedAttachmentFilesFromCurrentRequest(
        IEnumerable<FileAttachment> files, AttachmentInput attachmentInput, string initiatingUserId);
}
