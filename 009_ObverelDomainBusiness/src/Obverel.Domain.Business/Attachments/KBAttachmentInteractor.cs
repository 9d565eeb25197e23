/*
 * Stores and looks up knowledge-base article attachments. On upload, each non-null file is checked
 * by the base class's ValidateAttachmentInput, then written by the storage service, which returns
 * a timestamped name. A KBAttachment row then records that stored name with the original base
 * name, size, article number and creator. Failures for each file are collected as Failure
 * messages, and the batch keeps going. Lookups by id read the row from the repository and pass its
 * stored and original names to the base class or to storage.
 */
#nullable disable
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Models.KnowledgeBase;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Attachments;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Attachments;

public class KBAttachmentInteractor(
    ILogger<AttachmentInteractorBase> logger,
    IApplicationParameterInteractor applicationParameterInteractor,
    IAttachmentRepository<KBAttachment> attachmentRepository,
    IAttachmentStorage attachmentStorage,
    IAttachmentInspector attachmentInspector)
    : AttachmentInteractorBase(logger, applicationParameterInteractor, attachmentStorage, attachmentInspector),
        IGenericAttachmentInteractor<KBAttachment>
{
    /// <summary>
    /// Typed to KBAttachment, so every lookup by id here sees only knowledge-base attachment rows.
    /// </summary>
    private readonly IAttachmentRepository<KBAttachment> _attachmentRepository = attachmentRepository;
    private readonly IAttachmentStorage _attachmentStorage = attachmentStorage;
    private readonly ILogger<AttachmentInteractorBase> _logger = logger;

    protected override Task SaveAttachmentEntityInstance(long fileSize, string originalAttachmentFileName,
        string timestampedAttachmentFileName, string currentUserId, int entityId, bool isPrivate)
    {
        // The entityId parameter becomes ArticleNbr, and CreatedDate takes the server's local time
        // from DateTime.Now, not UTC.
        var kbAttachment = new KBAttachment
        {
            FileName = timestampedAttachmentFileName,
            OrigFileName = originalAttachmentFileName,
            FileSize = fileSize,
            ArticleNbr = entityId,
            CreatedBy = currentUserId,
            CreatedDate = DateTime.Now
        };

        // The repository task is returned without being awaited, so insert or save exceptions
        // reach whoever awaits it, here SaveKBAttachment.
        return _attachmentRepository.InsertAndSaveAsync(kbAttachment);
    }

    public override async Task<(byte[] Content, string FileName)> GetThumbnailForAttachment(int attachmentId)
    {
        // Default of (null, null), returned when the id is zero or negative, so callers must treat
        // null Content as no thumbnail.
        var result = ((byte[]?)null, (string?)null);

        if (attachmentId > 0)
        {
            var attachment = await _attachmentRepository.GetAttachmentByID(attachmentId);
            // A missing row is not handled here; both names reach the base overload as null.
            return await GetThumbnailForAttachment(attachment?.FileName, attachment?.OrigFileName);
        }

        return result;
    }

    public override async Task<ServiceLayerResponse<IEnumerable<string>>> SaveUploadedAttachmentFilesFromCurrentRequest(
        IEnumerable<FileAttachment> files, AttachmentInput attachmentInput, string currentUserId)
    {
        var response = new ServiceLayerResponse<IEnumerable<string>>();
        var fileNames = new List<string>();

        // Null entries are skipped without a message, so an empty or all-null input returns an
        // empty list and no info messages.
        foreach (var attachment in files.Where(a => a != null))
        {
            try
            {
                var validationResult = ValidateAttachmentInput(attachment);
                if (!validationResult.IsValid)
                {
                    // An invalid file adds a Failure message and the loop continues, so one bad
                    // file does not block the rest.
                    response.AddInfo<Failure>(validationResult.ErrorMessage);
                    continue;
                }

                // Every file in the batch is attached to the same attachmentInput.EntityId, used
                // as the article number.
                var fileName =
                    await SaveKBAttachment(currentUserId, attachmentInput.EntityId,
                        attachment.FileName, attachment.Content, attachment.FileSize);
                fileNames.Add(fileName);
            }
            catch (Exception ex)
            {
                // This catch covers both the storage write and the row insert. If the insert
                // throws after storage succeeded, the stored name is not added to the result list.
                response.AddInfo<Failure>("Saving the attachment (" + attachment.FileName + ") failed");
                Logger.Error(ex);
            }
        }

        // The data holds the stored timestamped names of successful files only, in input order,
        // while failures appear only as info messages.
        return response.SetData(fileNames);
    }

    /// <summary>
    /// Storage runs before the database insert, so a row is created only after a stored name
    /// exists.
    /// </summary>
    private async Task<string> SaveKBAttachment(string currentUserId, int entityID, string originalFileName,
        Stream fileContent, long fileSize)
    {
        // Create a timestamped file name for the file about to be created so less likely to conflict with other files
        // already existing with the same name
        var timestampedAttachmentFileName = await _attachmentStorage.SaveKBAttachment(fileContent, originalFileName);
        // Strip out any BeginningPath\ off the file name so only the displayed portion gets into the table.
        var originalAttachmentFileName = ExtractBaseFileName(originalFileName);
        // Always passes false for isPrivate on this path.
        await SaveAttachmentEntityInstance(fileSize, originalAttachmentFileName, timestampedAttachmentFileName,
            currentUserId, entityID, false);

        // Returns the stored timestamped name, not the original one the user uploaded.
        return timestampedAttachmentFileName;
    }

    public override async Task<string?> GetAttachmentFileName(int attachmentId)
    {
        // Ids of zero or below return null without a repository call.
        if (attachmentId <= 0) return null;
        var attachment = await _attachmentRepository.GetAttachmentByID(attachmentId);

        // Both conditions must hold: storage resolves a non-blank path for the stored name, and
        // the row exists. Only then is the original display name returned, never the stored name.
        if (!string.IsNullOrWhiteSpace(_attachmentStorage.GetPathToAttachment(attachment?.FileName)) &&
            attachment != null)
        {
            return attachment.OrigFileName;
        }

        return null;
    }
}
