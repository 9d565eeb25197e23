/*
 * Stores and looks up attachments that belong to projects. Saving builds a ProjectAttachment row
 * that ties the stored timestamped name, original name, size and creator to a project id, and
 * inserts it through the repository. Lookups load the row by attachment id. They then pass its
 * names to the base class's thumbnail overload or confirm through storage that the stored file
 * resolves to a path.
 */
#nullable disable
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Models.Projects;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Domain.Business.Attachments;

/// <summary>
///     This is the interactor class for all interactions with the Projects.Attachment and attachments in general.
/// </summary>
public class ProjectAttachmentInteractor(
    ILogger<AttachmentInteractorBase> logger,
    IApplicationParameterInteractor applicationParameterInteractor,
    IAttachmentRepository<ProjectAttachment> attachmentRepository,
    IAttachmentStorage attachmentStorage,
    IAttachmentInspector attachmentInspector)
    : AttachmentInteractorBase(logger, applicationParameterInteractor, attachmentStorage, attachmentInspector),
        IGenericAttachmentInteractor<ProjectAttachment>
{
    /// <summary>
    /// Typed to ProjectAttachment, so ids resolve only against project attachment rows.
    /// </summary>
    private readonly IAttachmentRepository<ProjectAttachment> _attachmentRepository = attachmentRepository;

    private readonly IAttachmentStorage _attachmentStorage = attachmentStorage;

    protected override Task SaveAttachmentEntityInstance(long fileSize, string originalAttachmentFileName,
        string timestampedAttachmentFileName, string currentUserId, int projectID, bool isPrivate)
    {
        // projectID fills ProjectID, and CreatedDate is the server's local time. No ModifiedBy is
        // set on creation.
        var projectAttachment = new ProjectAttachment
        {
            FileName = timestampedAttachmentFileName,
            OrigFileName = originalAttachmentFileName,
            FileSize = fileSize,
            ProjectID = projectID,
            CreatedBy = currentUserId,
            CreatedDate = DateTime.Now
        };

        // Returned unawaited, so repository exceptions reach the awaiting caller instead of being
        // caught here.
        return _attachmentRepository.InsertAndSaveAsync(projectAttachment);
    }

    public override async Task<(byte[] Content, string FileName)> GetThumbnailForAttachment(int attachmentId)
    {
        // Fallback of (null, null), returned when the id is zero or negative.
        var result = ((byte[]?)null, (string?)null);

        if (attachmentId > 0)
        {
            var attachment = await _attachmentRepository.GetAttachmentByID(attachmentId);
            // If no row matches, both names reach the base overload as null.
            return await GetThumbnailForAttachment(attachment?.FileName, attachment?.OrigFileName);
        }

        return result;
    }

    public override async Task<string?> GetAttachmentFileName(int attachmentId)
    {
        // Non-positive ids short-circuit to null before any repository access.
        if (attachmentId <= 0) return null;
        var attachment = await _attachmentRepository.GetAttachmentByID(attachmentId);

        // Needs both a found row and a non-blank storage path for its stored name. Otherwise null
        // is returned, even when the row exists.
        if (!string.IsNullOrWhiteSpace(_attachmentStorage.GetPathToAttachment(attachment?.FileName)) &&
            attachment != null)
        {
            return attachment.OrigFileName;
        }

        return null;
    }
}
