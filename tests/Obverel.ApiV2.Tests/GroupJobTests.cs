using System.Net;
using System.Net.Http.Json;
using NSubstitute;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.Group;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.User;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>Group jobs over HTTP past the licence check, on faked group, organization and user repositories.</summary>
public class GroupJobTests : IClassFixture<LicensedApiV2Factory>
{
    private readonly LicensedApiV2Factory _factory;

    public GroupJobTests(LicensedApiV2Factory factory)
    {
        // The factory is one instance shared by every test of this class (class fixture), so each
        // test starts from Reset() and then arranges its own fakes.
        _factory = factory.Reset();
    }

    [Theory]
    [InlineData(true, HttpStatusCode.OK)]
    [InlineData(false, HttpStatusCode.BadRequest)]
    public async Task MakingAGroupAgentOnlyIsRefusedOnlyWhenAMemberIsAnEndUser(bool memberIsAgent, HttpStatusCode expected)
    {
        var group = new Group { GroupNumber = 5, Id = "Support", DisplayName = "Support", PrimaryOrganizationId = 1, IsActive = true };
        _factory.Fake<IGroupRepository>().GetByIdAsync(5).Returns(group);
        _factory.Fake<IOrganizationRepository>().GetOrganizationAsync(1).Returns(new ExistingOrganization());
        // The group's one member, answered when the filter asks for members of its kind (agents or end users).
        _factory.Fake<IUserRepository>().GetPaged(Arg.Any<UserFilter>()).Returns(call =>
        {
            var filter = call.Arg<UserFilter>();
            // The fake answers with member 9 only when the filter asks for group 5 and asks for
            // agents exactly when memberIsAgent is true. With true, only the agent query finds a
            // member and the update passes; with false, only the non-agent query does and the
            // update is refused.
            var matches = filter.GroupMembership?.Values?.Contains(5) == true && (filter.IsAgent?.Type == BooleanMatchType.IsTrue) == memberIsAgent;
            return matches ? new Paged<User>(1, [new User { UserNumber = 9 }]) : new Paged<User>(0);
        });

        var response = await _factory.Client("admin").PutAsJsonAsync("/Groups/5", new { name = "Support", primaryOrganizationIid = 1, isAgentOnly = true });

        var body = await response.Content.ReadAsStringAsync();
        // The status and body form the failure message, so a wrong status shows the server's
        // reason.
        Assert.True(response.StatusCode == expected, response.StatusCode + body);
        // On success the updated group is returned; on refusal the body carries the end-user
        // message.
        Assert.Contains(memberIsAgent ? "\"name\":\"Support\"" : "Can not make group agent only when there are end user group members", body);
    }
}
