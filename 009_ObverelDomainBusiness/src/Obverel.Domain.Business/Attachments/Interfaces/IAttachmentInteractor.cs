/*
 * Declares attachment operations: building a preview image from a stored file, validating and
 * saving an upload, and saving an embedded image.
 */
namespace Obverel.Domain.Business.Attachments.Interfaces;

public interface IAttachmentInteractor {
    Task<(byte[] image, string fileName)> GetAttachmentPreview(
        string fileNameOnDisk, string originalFileName);
    
    /// <summary>
    /// The caller supplies saveFunc, and the returned tuple pairs a validity flag with a reason
    /// string.
    /// </summary>
    Task<(bool isValid, string reason)> ValidateAndSaveAttachment(
        FileAttachment attachment, Func<string, Task> saveFunc);

    Task<FileSaveResult> SaveEmbeddedImage(FileAttachment file);
}
