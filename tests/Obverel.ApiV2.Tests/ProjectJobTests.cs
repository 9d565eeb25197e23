/*
 * Checks three read paths over HTTP against repository fakes: a project search by title, a task
 * read by its iid, and a paged task-group list. Each test configures a fake to answer only
 * arguments matching the expected filter, then looks for the mapped fields in the JSON body. The
 * constructor clears the three fakes because the class fixture and its substitutes outlive each
 * test.
 */
using System.Net;
using System.Net.Http.Json;
using NSubstitute;
using NSubstitute.ClearExtensions;
using Obverel.Domain.DataAccess.Repository.Projects.Interfaces;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Projects;
using Obverel.Domain.Models.Tasks;
using Obverel.Domain.Models.Tasks.TaskGroups;
using Xunit;
using static Obverel.ApiV2.Tests.JobCalls;

namespace Obverel.ApiV2.Tests;

/// <summary>Projects, tasks and task groups over HTTP past the licence check, as the admin user, on repository fakes holding made-up data.</summary>
public class ProjectJobTests : IClassFixture<InDevelopmentApiV2Factory>
{
    private readonly LicensedApiV2Factory _factory;

    public ProjectJobTests(InDevelopmentApiV2Factory factory)
    {
        _factory = factory.Reset();
        foreach (var fake in new object[] { factory.Fake<IProjectRepository>(), factory.Fake<ITaskRepository>(), factory.Fake<ITaskGroupRepository>() })
        {
            // ClearSubstitute drops both configured returns and recorded calls, so an answer set
            // up by one test cannot satisfy another.
            fake.ClearSubstitute();
        }
    }

    [Fact]
    public async Task ASystemAdministratorSearchesEveryProjectByTitle()
    {
        // A system administrator's search carries no visibility restriction.
        _factory.Fake<IProjectRepository>().Search(
                Arg.Is<ProjectFilter>(x => x.Title.Values.Single() == "Office move"),
                Arg.Is<ProjectVisibilityFilter>(x => !x.NestedFilters.Any() && x.OrganizationIid == null && x.ManagerIid == null && x.IsOpen == null))
            .Returns(new Paged<ViewProject>(1, new ViewProject { Id = 14, Code = "MV-1", Title = "Office move", Manager = new ReferencedEntityStringId("Pat", "pat", 17), OrganizationIid = 3 }));

        var response = await _factory.Client().PostAsJsonAsync("/Projects/Search", new { title = new { type = 0, values = new[] { "Office move" } } });

        var body = await Body(response);
        // The domain Id 14 comes out under the name iid.
        Assert.Contains("\"iid\":14", body);
        Assert.Contains("\"code\":\"MV-1\"", body);
        // The manager's third constructor argument, 17, surfaces as managerIid.
        Assert.Contains("\"managerIid\":17", body);
        Assert.Contains("\"organizationIid\":3", body);
    }

    [Fact]
    public async Task ATaskIsReadByItsIid()
    {
        // The path segment 22 must arrive as the single value of the task filter's Id, or the
        // fake's answer does not apply.
        _factory.Fake<ITaskRepository>().Search(Arg.Is<TaskFilter>(x => x.Id.Values.Single() == 22))
            .Returns(new Paged<ViewTask>(1, new ViewTask { Id = 22, Name = "Replace toner", Type = "Hardware", IsActive = true }));

        var response = await _factory.Client().GetAsync("/Tasks/22");

        var body = await Body(response);
        Assert.Contains("\"iid\":22", body);
        Assert.Contains("\"name\":\"Replace toner\"", body);
        Assert.Contains("\"type\":\"Hardware\"", body);
    }

    [Fact]
    public async Task TaskGroupsAreListedAPageAtATime()
    {
        // The query's pageNumber 2 and pageSize 5 must reach the filter unchanged for this answer
        // to be given.
        _factory.Fake<ITaskGroupRepository>().Search(Arg.Is<AdvancedTaskGroupFilter>(x => x.PageNumber == 2 && x.PageSize == 5))
            .Returns(new Paged<ViewTaskGroup>(6, new ViewTaskGroup { Id = 6, Name = "Onboarding", DependencyOrder = 2, IsActive = true }));

        var response = await _factory.Client().GetAsync("/TaskGroups?pageNumber=2&pageSize=5");

        var body = await Body(response);
        Assert.Contains("\"iid\":6", body);
        Assert.Contains("\"name\":\"Onboarding\"", body);
        Assert.Contains("\"dependencyOrder\":2", body);
        // currentPage matches the page number asked for in the query.
        Assert.Contains("\"currentPage\":2", body);
    }
}
