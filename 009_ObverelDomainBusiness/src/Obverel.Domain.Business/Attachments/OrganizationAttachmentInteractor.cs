/*
 * Stores and looks up attachments that belong to organizations. Each saved file becomes an
 * Attachment row that links the stored timestamped name and the original name to an organization
 * id. Thumbnail and file name lookups first load the row by attachment id. They then hand its
 * names to the base class's thumbnail overload or check the file's path through storage.
 */
#nullable disable
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Models.Organizations;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Attachments;

/// <summary>
///     This is the interactor class for all interactions with the Organizations.Attachment and attachments in general.
/// </summary>
public class OrganizationAttachmentInteractor(
    ILogger<AttachmentInteractorBase> logger,
    IApplicationParameterInteractor applicationParameterInteractor,
    IAttachmentRepository<Attachment> attachmentRepository,
    IAttachmentStorage attachmentStorage,
    IAttachmentInspector attachmentInspector)
    : AttachmentInteractorBase(logger, applicationParameterInteractor, attachmentStorage, attachmentInspector),
        IGenericAttachmentInteractor<Attachment>
{
    /// <summary>
    /// Typed to the organization Attachment entity, so ids resolve only against organization
    /// attachment rows.
    /// </summary>
    private readonly IAttachmentRepository<Attachment> _attachmentRepository = attachmentRepository;

    private readonly IAttachmentStorage _attachmentStorage = attachmentStorage;

    protected override Task SaveAttachmentEntityInstance(long fileSize, string originalAttachmentFileName,
        string timestampedAttachmentFileName, string currentUserId, int orgId, bool isPrivate)
    {
        // orgId fills OrganizationID. ModifiedBy is also set to the creator here, which the
        // knowledge-base and project rows do not set.
        var organizationAttachment = new Attachment
        {
            FileName = timestampedAttachmentFileName,
            OrigFileName = originalAttachmentFileName,
            FileSize = fileSize,
            OrganizationID = orgId,
            CreatedBy = currentUserId,
            CreatedDate = DateTime.Now,
            ModifiedBy = currentUserId
        };

        // The repository task is returned directly, so insert or save failures surface when the
        // caller awaits it.
        return _attachmentRepository.InsertAndSaveAsync(organizationAttachment);
    }

    public override async Task<(byte[] Content, string FileName)> GetThumbnailForAttachment(int attachmentId)
    {
        // Result of (null, null) for ids of zero or below. No repository call is made in that
        // case.
        var result = ((byte[]?)null, (string?)null);

        if (attachmentId > 0)
        {
            var attachment = await _attachmentRepository.GetAttachmentByID(attachmentId);
            // A row that is not found is passed on as two null names instead of being stopped
            // here.
            return await GetThumbnailForAttachment(attachment?.FileName, attachment?.OrigFileName);
        }

        return result;
    }

    public override async Task<string?> GetAttachmentFileName(int attachmentId)
    {
        // Example: an attachmentId of 0 or -5 returns null at once.
        if (attachmentId <= 0) return null;
        var attachment = await _attachmentRepository.GetAttachmentByID(attachmentId);

        // Returns the original display name only when the row exists and storage gives a non-blank
        // path for its stored file name.
        if (!string.IsNullOrWhiteSpace(_attachmentStorage.GetPathToAttachment(attachment?.FileName)) &&
            attachment != null)
        {
            return attachment.OrigFileName;
        }

        return null;
    }
}
