/*
 * Loads the attachment by id, then asks the Quick Note authorizer about its parent note.
 * EditQuickNote decides changes and private visibility, while GetQuickNote decides public
 * visibility. A non-numeric id, a missing attachment, an unlisted claim or unauthenticated access
 * all give false.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.QuickNote;
using Obverel.Domain.Models.Translation;

namespace Obverel.Domain.Business.Authorization;

/// <summary>
/// Decides what a user may do with one Quick Note attachment, from what they may do with its Quick Note:
/// whoever may read the note sees its public attachments; whoever may change the note also sees the private
/// ones and may change or delete them.
/// </summary>
public class QuickNoteAttachmentEntitySpecificClaimsAuthorizer : IQuickNoteAttachmentEntitySpecificClaimsAuthorizer
{
    private readonly IQuickNoteAttachmentRepository _quickNoteAttachmentRepository;
    private readonly IQuickNoteEntitySpecificClaimsAuthorizer _quickNoteEntitySpecificClaimsAuthorizer;

    public QuickNoteAttachmentEntitySpecificClaimsAuthorizer(IQuickNoteAttachmentRepository quickNoteAttachmentRepository,
        IQuickNoteEntitySpecificClaimsAuthorizer quickNoteEntitySpecificClaimsAuthorizer)
    {
        _quickNoteAttachmentRepository = quickNoteAttachmentRepository;
        _quickNoteEntitySpecificClaimsAuthorizer = quickNoteEntitySpecificClaimsAuthorizer;
    }

    public Task<EntityType> GetEntityType() => Task.FromResult(EntityType.QuickNoteAttachment);

    /// <summary>
    /// Unauthenticated access is refused for every claim and id.
    /// </summary>
    public Task<bool> AuthorizeUnauthenticated(EntityClaim claim, string entityId, Guid unauthenticatedAccessId) => Task.FromResult(false);

    public async Task<bool> Authorize(EntityClaim claim, string entityId, IUserIds initiatingUser)
    {
        // A non-numeric id fails here without a repository call.
        if (!int.TryParse(entityId, out var attachmentId))
        {
            return false;
        }

        // Only the first search result is used. No result means the attachment is unknown.
        var attachment = (await _quickNoteAttachmentRepository.Search(new QuickNoteAttachmentFilter { Id = attachmentId })).FirstOrDefault();
        if (attachment is null)
        {
            return false;
        }

        // The attachment's EntityId is passed as text as the Quick Note id to the note authorizer.
        var quickNoteId = attachment.EntityId.ToString();
        // Edit rights are checked for every claim, including ones that end up false, so each call
        // costs at least one note authorization.
        var canChangeQuickNote = await _quickNoteEntitySpecificClaimsAuthorizer.Authorize(EntityClaim.EditQuickNote, quickNoteId, initiatingUser);

        // To view, a private attachment needs edit rights, while a public one needs edit or read
        // rights, and the read check runs only when edit fails. Modify and both delete claims need
        // edit rights.
        return claim switch
        {
            EntityClaim.ViewQuickNoteAttachment => canChangeQuickNote ||
                                                   (!attachment.IsPrivate && await _quickNoteEntitySpecificClaimsAuthorizer.Authorize(EntityClaim.GetQuickNote, quickNoteId, initiatingUser)),
            EntityClaim.ModifyQuickNoteAttachments or EntityClaim.DeleteQuickNoteAttachments or EntityClaim.DeleteQuickNoteAttachment => canChangeQuickNote,
            _ => false
        };
    }
}
