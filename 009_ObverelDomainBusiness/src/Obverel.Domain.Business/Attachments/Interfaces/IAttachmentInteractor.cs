namespace Obverel.Domain.Business.Attachments.Interfaces;

public interface IAttachmentInteractor {
    Task<(byte[], string)> GetAttachmentPreview(
        string fileNameOnDisk, string originalFileName);
    
    Task<(bool isValid, string errorMessage)> ValidateAndSaveAttachment(
        FileAttachment attachment, Func<string, Task> saveFunc);

    Task<FileSaveResult> SaveEmbeddedImage(FileAttachment file);
}
