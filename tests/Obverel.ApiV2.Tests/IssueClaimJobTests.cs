using System.Net;
using System.Net.Http.Json;
using NSubstitute;
using Obverel.Domain.DataAccess.Models.Attachments;
using Obverel.Domain.DataAccess.Models.Issues.Tasks;
using Obverel.Domain.DataAccess.Models.SpecialFunctions;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Tasks.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Update.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Visibility.Interfaces;
using Obverel.Domain.DataAccess.Repository.SpecialFunctions.interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Tasks;
using Obverel.Domain.Models.Issue.Update;
using Obverel.Domain.Models.Issue.Visibility;
using Obverel.Domain.Models.User;
using Xunit;
using static Obverel.ApiV2.Tests.JobCalls;

namespace Obverel.ApiV2.Tests;

/// <summary>
/// Jobs an agent does on an issue it may edit, over HTTP past the licence check: each passes the issue's claims
/// (the entity and claims authorizers) and reaches the repository that writes or reads it. An end user is refused
/// what only an administrator may do.
/// </summary>
public class IssueClaimJobTests : IClassFixture<InDevelopmentApiV2Factory>
{
    private const int IssueIid = 4711;
    private const int AgentIid = 12;
    private readonly InDevelopmentApiV2Factory _factory;

    public IssueClaimJobTests(InDevelopmentApiV2Factory factory)
    {
        _factory = factory;
        // An agent who may work on an issue's tasks (view, edit) and delete what a permitted user may.
        factory.Permissions["taskagent"] = ["IsAgent", "UsePublicAPI", "IssueTaskView", "IssueTaskEdit"];
        factory.Reset();
    }

    /// <summary>
    /// What the issue-edit rule reads (the issue, its visibility to the user, the user), and what the jobs' validators
    /// read: that the issue exists and is open, the user's visibility details and the site's label names.
    /// </summary>
    private void TheAgentMayEditTheIssue(string agent)
    {
        var issues = _factory.Fake<IIssueRepository>();
        issues.GetIssue(IssueIid).Returns(new BasicIssue { IssueNumber = IssueIid, IsOpen = true, OrganizationId = 3, SubmittedByIid = 40, EnteredByIid = 40 });
        issues.FilterIssuesByVisibility(Arg.Any<IList<int>>(), agent, Arg.Any<bool>()).Returns([IssueIid]);
        issues.DoesExist(IssueIid).Returns(true);
        issues.DoAllExist(Arg.Is<List<int>>(n => n.SequenceEqual(new[] { IssueIid }))).Returns(true);
        issues.Search(Arg.Any<AdvancedIssueRootFilter>(), Arg.Any<IssueVisibilitySettings>())
            .Returns(new Paged<ViewIssue>(1, [new ViewIssue { IssueNumber = IssueIid, IsOpen = true }]));
        var users = _factory.Fake<IUserRepository>();
        users.GetById(agent).Returns(new User { Id = agent, UserNumber = AgentIid });
        users.GetUsersGroups(agent).Returns(Enumerable.Empty<GroupMember>());
        _factory.Fake<IIssueVisibilityRepository>().GetRequiredUserDetails(agent).Returns(new UserDetails());
        _factory.Fake<ISpecialFunctionRepository>().GetSpecialFunctionLabels().Returns(new SpecialFunctionLabels());
    }

    [Fact]
    public async Task AnAgentPatchesTheAssigneeOfAnIssue()
    {
        TheAgentMayEditTheIssue("agent");
        _factory.Fake<IPatchIssueRepository>().ClearReceivedCalls();

        var response = await _factory.Client("agent").PatchAsJsonAsync($"/Issues/{IssueIid}",
            new[] { new { op = (int)PatchOperation.Replace, path = "/AssignedToUser", value = 7 } });

        await Body(response, HttpStatusCode.OK);
        await _factory.Fake<IPatchIssueRepository>().Received(1).UpdateBaseIssue(IssueIid,
            Arg.Is<IList<FieldUpdate>>(u => u.Any(f => f.Column == PatchIssueColumn.AssignedToIid && (int?)f.Value == 7)), "agent");
    }

    [Fact]
    public async Task AnAgentCreatesATaskOnAnIssue()
    {
        TheAgentMayEditTheIssue("agent");
        _factory.Fake<IIssueTasksRepository>().ClearReceivedCalls();
        _factory.Fake<IIssueTasksRepository>().Create(Arg.Any<CreateIssueTaskData>()).Returns(31);

        var response = await _factory.Client("agent").PostAsJsonAsync($"/Issues/{IssueIid}/Tasks/Create",
            new { text = "Replace the toner", displayOrder = 1, taskType = "Complete" });

        await Body(response, HttpStatusCode.Created);
        await _factory.Fake<IIssueTasksRepository>().Received(1).Create(Arg.Is<CreateIssueTaskData>(t => t.IssueNumber == IssueIid && t.Text == "Replace the toner"));
    }

    [Fact]
    public async Task AnAgentSearchesTheTasksOfAnIssue()
    {
        TheAgentMayEditTheIssue("taskagent");
        _factory.Fake<IIssueTasksRepository>().Search(Arg.Any<IssueTaskRootFilter>())
            .Returns(new Paged<ViewIssueTask>(1, [new ViewIssueTask { Iid = 31, IssueNumber = IssueIid, Text = "Replace the toner" }]));

        var response = await _factory.Client("taskagent").PostAsJsonAsync($"/Issues/{IssueIid}/Tasks/Search", new { });

        var body = await response.Content.ReadAsStringAsync();
        Assert.True(response.StatusCode == HttpStatusCode.OK && body.Contains("Replace the toner"), response.StatusCode + body);
    }

    [Fact]
    public async Task TasksSearchedWithoutAPageSizeArePagedByTheSiteDefault()
    {
        TheAgentMayEditTheIssue("taskagent");
        _factory.Parameters["IssueMaxRecordsToReturn"] = "2";
        _factory.Fake<IIssueTasksRepository>().Search(Arg.Is<IssueTaskRootFilter>(f => f.PageSize == 2))
            .Returns(new Paged<ViewIssueTask>(5, [new ViewIssueTask { Iid = 31, IssueNumber = IssueIid, Text = "Replace the toner" }, new ViewIssueTask { Iid = 32, IssueNumber = IssueIid, Text = "Clean the drum" }]));

        HttpResponseMessage response;
        try
        {
            response = await _factory.Client("taskagent").PostAsJsonAsync($"/Issues/{IssueIid}/Tasks/Search", new { });
        }
        finally
        {
            _factory.Parameters.Remove("IssueMaxRecordsToReturn");
        }

        var body = await Body(response, HttpStatusCode.OK);
        Assert.Contains("\"pageSize\":2", body);
        Assert.Contains("\"numberOfPages\":3", body);
    }

    [Fact]
    public async Task AnAgentDeletesATaskOfAnIssue()
    {
        TheAgentMayEditTheIssue("taskagent");
        // The site lets permitted users (here one who may edit tasks) delete.
        _factory.Parameters["SystemDeleteAbility"] = "PermittedUsers";
        var tasks = _factory.Fake<IIssueTasksRepository>();
        tasks.ClearReceivedCalls();
        tasks.Search(Arg.Any<IssueTaskRootFilter>())
            .Returns(new Paged<ViewIssueTask>(1, [new ViewIssueTask { Iid = 31, IssueNumber = IssueIid, Text = "Replace the toner" }]));

        HttpResponseMessage response;
        try
        {
            response = await _factory.Client("taskagent").DeleteAsync($"/Issues/{IssueIid}/Tasks/31");
        }
        finally
        {
            _factory.Parameters.Remove("SystemDeleteAbility");
        }

        await Body(response, HttpStatusCode.OK);
        await tasks.Received(1).Delete(31);
    }

    [Fact]
    public async Task AnAgentUploadsAnAttachmentOnAnIssue()
    {
        TheAgentMayEditTheIssue("agent");
        var file = new ByteArrayContent("toner levels"u8.ToArray());
        file.Headers.ContentType = new("text/plain");
        var form = new MultipartFormDataContent { { file, "File", "toner.txt" } };
        var attachments = _factory.Fake<IIssueAttachmentRepository>();
        attachments.ClearReceivedCalls();
        attachments.Search(Arg.Any<PrivateableAttachmentFilter>()).Returns(new Paged<PrivateableQueriedAttachment>(1, [new PrivateableQueriedAttachment()]));

        var response = await _factory.Client("agent").PostAsync($"/Issues/{IssueIid}/Attachments/Upload", form);

        await Body(response, HttpStatusCode.OK);
        await attachments.Received(1).Create(
            Arg.Is<CreatePrivateableAttachment>(a => a.EntityId == IssueIid && a.OrigFileName == "toner.txt" && !a.IsPrivate), "agent");
    }

    [Fact]
    public async Task AnEndUserIsRefusedCreatingAUser()
    {
        _factory.Fake<IUserRepository>().ClearReceivedCalls();

        var response = await _factory.Client("enduser").PostAsJsonAsync("/Users",
            new { id = "nokafor", firstName = "Nia", lastName = "Okafor", email = "nia@example.test", homePage = 1 });

        await Body(response, HttpStatusCode.Forbidden);
        await _factory.Fake<IUserRepository>().DidNotReceive().CreateUser(Arg.Any<CreateUser>(), Arg.Any<string>());
    }
}
