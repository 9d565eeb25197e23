/*
 * Decides whether a user holds an entity claim on one Quick Note. The note is identified by a
 * string id that must parse as an int. The note is loaded through the repository for the
 * initiating user, and the claim is then matched against two groups. Change and delete claims go
 * only to the owner, system administrators and users with ManageUsers. Read claims also pass when
 * a shared-with-me search for the note returns a row. Unauthenticated access is always refused.
 */
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.QuickNote;
using Obverel.Domain.Models.Translation;
using static Obverel.Domain.Licensing.Common.Infrastructure.LicensingPermissions;

namespace Obverel.Domain.Business.Authorization;

/// <summary>
/// Decides what a user may do with one Quick Note: its owner and user administrators may change or delete it;
/// users it is shared with (directly or through a group) may also read it.
/// </summary>
public class QuickNoteEntitySpecificClaimsAuthorizer : IQuickNoteEntitySpecificClaimsAuthorizer
{
    private readonly IQuickNoteRepository _quickNoteRepository;
    private readonly IApplicationLicenseInteractor _applicationLicenseInteractor;

    public QuickNoteEntitySpecificClaimsAuthorizer(IQuickNoteRepository quickNoteRepository, IApplicationLicenseInteractor applicationLicenseInteractor)
    {
        _quickNoteRepository = quickNoteRepository;
        _applicationLicenseInteractor = applicationLicenseInteractor;
    }

    public Task<EntityType> GetEntityType() => Task.FromResult(EntityType.QuickNote);

    public Task<bool> AuthorizeUnauthenticated(EntityClaim claim, string entityId, Guid unauthenticatedAccessId) => Task.FromResult(false);

    public async Task<bool> Authorize(EntityClaim claim, string entityId, IUserIds initiatingUser)
    {
        // A non-numeric id such as "abc" is denied here instead of throwing further on.
        if (!int.TryParse(entityId, out var quickNoteId))
        {
            return false;
        }

        // A note the repository does not return for this user is denied for every claim.
        var quickNote = await _quickNoteRepository.GetById(quickNoteId, initiatingUser.Id);
        if (quickNote is null)
        {
            return false;
        }

        // The owner comparison ignores case, so a user id "ABC" matches an owner id "abc".
        var canChange = initiatingUser.Id.Equals(quickNote.OwnerId, StringComparison.InvariantCultureIgnoreCase) ||
                        _applicationLicenseInteractor.IsUserSysAdmin(initiatingUser.Id) ||
                        _applicationLicenseInteractor.DoesUserHavePermission(initiatingUser.Id, UserPermissions.ManageUsers);

        return claim switch
        {
            EntityClaim.GetQuickNote or EntityClaim.SeeQuickNoteAttachments or EntityClaim.ListQuickNoteShare =>
                canChange || await IsSharedWithUser(quickNoteId, initiatingUser.Id),
            EntityClaim.EditQuickNote or EntityClaim.EditQuickNoteProperties or EntityClaim.ModifyQuickNote or EntityClaim.DeleteQuickNote =>
                canChange,
            _ => false
        };
    }

    private async Task<bool> IsSharedWithUser(int quickNoteId, string userId)
    {
        var shared = await _quickNoteRepository.Search(new QuickNoteFilter { Id = quickNoteId, IsSharedWithMe = true }, userId);
        // Any returned item counts as shared; the item's contents are not inspected.
        return shared.Items.Any();
    }
}
