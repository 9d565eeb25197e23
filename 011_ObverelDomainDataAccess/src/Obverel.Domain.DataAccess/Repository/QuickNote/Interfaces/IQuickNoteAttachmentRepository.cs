using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.Models.QuickNote;

namespace Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;

/// <summary>
/// Removing an attachment row and removing its file on disk are separate steps. Check
/// IsSharedAttachmentFileReferenced before a shared file is deleted.
/// </summary>
public interface IQuickNoteAttachmentRepository
{
    Task<IEnumerable<PrivateableQueriedAttachment>> Search(QuickNoteAttachmentFilter filter);

    /// <summary>
    /// Returns the new attachment's int ID.
    /// </summary>
    Task<int> Create(CreatePrivateableAttachment attachmentCreate, string initiatingUserId);

    /// <summary>
    /// Sets a single attachment to private or visible.
    /// </summary>
    Task SetAttachmentVisibility(int attachmentId, bool isPrivate, string initiatingUserId);

    /// <summary>
    /// Deletes an attachment based on a provided ID.
    /// </summary>
    /// <param name="id">The attachment ID.</param>
    /// <returns>A task that completes when the delete operation is finished.</returns>
    Task Delete(int id, string initiatingUserId);

    /// <summary>
    /// Checks if a Quick Note has an attachment that references a shared file name on disk.
    /// If yes, then that file must not be deleted from disk.
    /// </summary>
    /// <param name="fileName">The attachment's file name on disk.</param>
    /// <returns>A true if the Quick Note shared file has a reference, false otherwise.</returns>
    Task<bool> IsSharedAttachmentFileReferenced(string fileName);
}
