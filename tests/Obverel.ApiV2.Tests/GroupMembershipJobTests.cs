using System.Net;
using NSubstitute;
using Obverel.ApiV2.Site.Models.DTO;
using Obverel.ApiV2.Site.Models.DTO.Groups;
using Obverel.ApiV2.Site.Models.DTO.Memberships;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Department;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Organization;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>
/// A group's creation and its organization memberships over HTTP, past the licence check, called by a system
/// administrator (the group "Night shift", primary organization 3, also a member of organization 5).
/// </summary>
public class GroupMembershipJobTests : IClassFixture<LicensedApiV2Factory>
{
    private readonly LicensedApiV2Factory _factory;

    public GroupMembershipJobTests(LicensedApiV2Factory factory)
    {
        // Arranged in the constructor because xUnit builds a new instance of the test class for
        // each test, so every test gets these answers.
        var groups = factory.Fake<IGroupRepository>();
        _factory = factory.Fresh(groups, factory.Fake<IUserRepository>(), factory.Fake<IOrganizationRepository>(), factory.Fake<IGroupOrganizationMembershipRepository>(), factory.Fake<IDepartmentRepository>());
        groups.DoesExist(12).Returns(true);
        groups.GetByIdAsync(12).Returns(new Group { GroupNumber = 12, Id = "night", DisplayName = "Night shift", PrimaryOrganizationId = 3, IsAgentOnly = true });
        // Group 12 belongs to organization 3 (primary) and 5. PUT and DELETE therefore target 5,
        // an existing membership, and POST targets 4, which it is not yet in.
        factory.Fake<IUserRepository>().GetOrganizationMemberships(12).Returns([new OrganizationMembership { Id = 3, IsPrimary = true }, new OrganizationMembership { Id = 5 }]);
        var organizations = factory.Fake<IOrganizationRepository>();
        organizations.GetOrganizationAsync(3).Returns(new ExistingOrganization { Id = 3, Name = "Acme" });
        // Organization 4 is answered so that the POST adding a membership to it finds the
        // organization.
        organizations.GetOrganizationAsync(4).Returns(new ExistingOrganization { Id = 4, Name = "Globex" });
    }

    [Fact]
    public async Task AGroupIsCreated()
    {
        AddGroup added = null;
        // Arg.Do captures the AddGroup the controller builds so its fields can be checked
        // afterwards. The returned 12 is the iid the response must then report.
        _factory.Fake<IGroupRepository>().Create(Arg.Do<AddGroup>(g => added = g), "admin").Returns(12);
        // Department 6 is answered as active only when the search asks for that single id.
        _factory.Fake<IDepartmentRepository>().Search(Arg.Is<DepartmentFilter>(d => d.Id.Values.Single() == 6)).Returns(new Paged<ViewDepartment>(1, [new ViewDepartment { Id = 6, IsActive = true }]));

        // A productivity licence (every feature on) lets only agents' groups be made.
        var (status, body) = await _factory.Client().Send(HttpMethod.Post, "/Groups", new CreateGroupDTO
        {
            Id = "night", Name = "Night shift", PrimaryOrganizationIid = 3, DepartmentIid = 6, IsAgentOnly = true, Email = "night@example.com",
            Permissions = [PermissionsDTO.CanAssignIssues, PermissionsDTO.CanViewAssignmentInformationInIssuesAndEmailNotifications]
        });

        Assert.True(status == HttpStatusCode.Created, status + " " + body);
        Assert.Equal((12, "Night shift"), ((int)body["data"]["iid"], (string)body["data"]["name"]));
        Assert.Equal(("night", "Night shift", 3, 6, "night@example.com"), (added.Id, added.DisplayName, added.PrimaryOrganizationId, added.DepartmentId, added.Email));
        // The permissions are sent as a list and expected ORed into one flags value on the saved
        // group.
        Assert.Equal((long)(PermissionsDTO.CanAssignIssues | PermissionsDTO.CanViewAssignmentInformationInIssuesAndEmailNotifications), (long)added.Permissions);
    }

    /// <summary>
    /// Each row holds a verb, its request body, the expected status (201 for POST, 200 for PUT and
    /// DELETE) and the repository call it must cause for group 12, made as "admin".
    /// </summary>
    public static TheoryData<string, object, HttpStatusCode, Func<IGroupOrganizationMembershipRepository, Task>> Memberships => new()
    {
        {
            "POST", new[] { new CreateOrganizationMembershipDTO { OrganizationIid = 4, CanViewUsers = true } }, HttpStatusCode.Created,
            r => r.Received().AddOrganizationMemberships(12, Arg.Is<IEnumerable<OrganizationMembership>>(m => m.Single().Id == 4 && m.Single().CanViewUsers), "admin")
        },
        {
            "PUT", new[] { new UpdateOrganizationMembershipDTO { OrganizationIid = 5, AllowIssueEditingWithEditPermissions = true } }, HttpStatusCode.OK,
            r => r.Received().UpdateOrganizationMemberships(12, Arg.Is<IEnumerable<OrganizationMembership>>(m => m.Single().Id == 5 && m.Single().AllowIssueEditingWithEditPermissions), "admin")
        },
        {
            "DELETE", new[] { new RemoveOrganizationMembershipDTO { OrganizationIid = 5 } }, HttpStatusCode.OK,
            r => r.Received().RemoveOrganizationMemberships(12, Arg.Is<IEnumerable<OrganizationMembership>>(m => m.Single().Id == 5), "admin")
        },
    };

    /// <summary>An organization membership is added, changed or removed: the group's memberships as asked reach the repository.</summary>
    [Theory]
    [MemberData(nameof(Memberships))]
    public async Task AGroupsOrganizationMembershipsAreChanged(string method, object memberships, HttpStatusCode expected, Func<IGroupOrganizationMembershipRepository, Task> received)
    {
        // All three verbs use the same route; only the verb picks add, change or remove.
        var (status, body) = await _factory.Client().Send(new HttpMethod(method), "/Groups/12/Memberships/Organizations", memberships);

        Assert.True(status == expected, $"{method}: {status} {body}");
        // The check throws unless the matching call, with exactly one membership of the expected
        // organization, was made.
        await received(_factory.Fake<IGroupOrganizationMembershipRepository>());
    }
}
