/*
 * Tests the Quick Note claims authorizer, the Quick Note attachment authorizer that is built over
 * it, and OrganizationAuthorization. In the constructor, note 12 belongs to "owner" and can be
 * loaded by any caller. Search finds the note only for "reader", and the license substitute treats
 * only "admin" as a system administrator. From these stubs the theories derive who may read, edit,
 * delete or see attachments, with each row giving the expected results for one user.
 */
using NSubstitute;
using Obverel.Domain.Business.Authorization;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.QuickNote.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.QuickNote;
using Xunit;

namespace Obverel.Domain.Business.Tests.Users;

/// <summary>Who may read, change and see attachments of a Quick Note, and view an organization; repositories are faked.</summary>
public class AuthorizationTests
{
    private const int _noteId = 12;
    private readonly IQuickNoteRepository _quickNotes = Substitute.For<IQuickNoteRepository>();
    private readonly IQuickNoteAttachmentRepository _attachments = Substitute.For<IQuickNoteAttachmentRepository>();
    private readonly IApplicationLicenseInteractor _license = Substitute.For<IApplicationLicenseInteractor>();
    private readonly QuickNoteEntitySpecificClaimsAuthorizer _noteAuthorizer;

    public AuthorizationTests()
    {
        // GetById returns the note whatever the caller's id is, so the tests tell readers from
        // strangers by Search, not by this lookup.
        _quickNotes.GetById(_noteId, Arg.Any<string>()).Returns(new QuickNoteExisting { Id = _noteId, OwnerId = "owner" });
        _quickNotes.Search(Arg.Any<QuickNoteFilter>(), Arg.Any<string>()).Returns(new Paged<QuickNoteExisting>(0));
        // This setup is more specific than the one above and is added after it, so NSubstitute
        // uses it for "reader"; every other user gets an empty page.
        _quickNotes.Search(Arg.Any<QuickNoteFilter>(), "reader").Returns(new Paged<QuickNoteExisting>(1, new QuickNoteExisting { Id = _noteId }));
        // Any other user id gets the substitute's default, false.
        _license.IsUserSysAdmin("admin").Returns(true);
        _noteAuthorizer = new QuickNoteEntitySpecificClaimsAuthorizer(_quickNotes, _license);
    }

    private static IUserIds User(string id)
    {
        var user = Substitute.For<IUserIds>();
        user.Id.Returns(id);
        return user;
    }

    /// <summary>
    /// The "OWNER" row shows that the owner match ignores case. Edit and delete always share one
    /// expected result, and "reader" may read through Search but may not change the note.
    /// </summary>
    [Theory]
    [InlineData("owner", true, true)]
    [InlineData("OWNER", true, true)]
    [InlineData("admin", true, true)]
    [InlineData("reader", true, false)]
    [InlineData("stranger", false, false)]
    public async Task Quick_note_is_read_by_owner_admins_and_sharers_but_changed_only_by_owner_and_admins(string userId, bool canRead, bool canChange)
    {
        Assert.Equal(canRead, await _noteAuthorizer.Authorize(EntityClaim.GetQuickNote, _noteId.ToString(), User(userId)));
        Assert.Equal(canChange, await _noteAuthorizer.Authorize(EntityClaim.EditQuickNote, _noteId.ToString(), User(userId)));
        Assert.Equal(canChange, await _noteAuthorizer.Authorize(EntityClaim.DeleteQuickNote, _noteId.ToString(), User(userId)));
    }

    [Fact]
    public async Task Unknown_or_malformed_quick_note_is_refused()
    {
        // In turn: an id with no note, an id that is not a number, and a call without a signed-in
        // user; all three are refused.
        Assert.False(await _noteAuthorizer.Authorize(EntityClaim.GetQuickNote, "999", User("owner")));
        Assert.False(await _noteAuthorizer.Authorize(EntityClaim.GetQuickNote, "twelve", User("owner")));
        Assert.False(await _noteAuthorizer.AuthorizeUnauthenticated(EntityClaim.GetQuickNote, _noteId.ToString(), Guid.NewGuid()));
    }

    /// <summary>
    /// Rows: a reader sees a public attachment but cannot delete it, a reader cannot see a private
    /// one, the owner sees and deletes a private one, and a stranger gets neither.
    /// </summary>
    [Theory]
    [InlineData(false, "reader", true, false)]
    [InlineData(true, "reader", false, false)]
    [InlineData(true, "owner", true, true)]
    [InlineData(false, "stranger", false, false)]
    public async Task Private_quick_note_attachments_are_hidden_from_readers(bool isPrivate, string userId, bool canView, bool canDelete)
    {
        // Every search returns attachment 5 on note 12, so the outcome depends only on IsPrivate
        // and on the note authorizer's answer for the user.
        _attachments.Search(Arg.Any<QuickNoteAttachmentFilter>())
            .Returns(new[] { new PrivateableQueriedAttachment { Id = 5, EntityId = _noteId, IsPrivate = isPrivate } });
        var authorizer = new QuickNoteAttachmentEntitySpecificClaimsAuthorizer(_attachments, _noteAuthorizer);

        Assert.Equal(canView, await authorizer.Authorize(EntityClaim.ViewQuickNoteAttachment, "5", User(userId)));
        Assert.Equal(canDelete, await authorizer.Authorize(EntityClaim.DeleteQuickNoteAttachments, "5", User(userId)));
    }

    [Fact]
    public async Task Organization_is_visible_to_its_members_and_system_administrators_only()
    {
        var users = Substitute.For<IUserRepository>();
        users.GetIdsOfOrganizationsUserIsMemberOf("member").Returns(new[] { 3, 4 });
        // Only "member" belongs to organizations, 3 and 4; "admin" sees organization 5 through the
        // license check, not through membership.
        users.GetIdsOfOrganizationsUserIsMemberOf(Arg.Is<string>(id => id != "member")).Returns(Array.Empty<int>());
        var authorization = new OrganizationAuthorization(users, _license);

        Assert.True(await authorization.CanViewOrganization(4, "member"));
        Assert.False(await authorization.CanViewOrganization(5, "member"));
        Assert.True(await authorization.CanViewOrganization(5, "admin"));
    }
}
