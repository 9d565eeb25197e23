/*
 * Checks that a task name search posted over HTTP returns the fake's record and hands the name
 * unchanged to the repository filter. It takes LicensedApiV2Factory itself as fixture and names
 * the client user, admin.
 */
using System.Net;
using System.Net.Http.Json;
using NSubstitute;
using Obverel.Domain.DataAccess.Repository.Tasks.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Tasks;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>Task jobs over HTTP past the licence check, on a faked task repository.</summary>
public class TaskJobTests : IClassFixture<LicensedApiV2Factory>
{
    private readonly LicensedApiV2Factory _factory;

    public TaskJobTests(LicensedApiV2Factory factory)
    {
        _factory = factory.Reset();
    }

    [Fact]
    public async Task SearchByNameHandsTheNameToTheRepository()
    {
        var tasks = _factory.Fake<ITaskRepository>();
        // Arg.Any answers every search, so the filter is checked only afterwards through Received.
        tasks.Search(Arg.Any<TaskFilter>()).Returns(new Paged<ViewTask>(1, [new ViewTask { Id = 3, Name = "Call back", Type = "Phone", IsActive = true }]));

        var response = await _factory.Client("admin").PostAsJsonAsync("/Tasks/Search", new { name = new { type = 1, values = new[] { "Call back" } } });

        var body = await response.Content.ReadAsStringAsync();
        // The failure message carries the status and body, showing what came back.
        Assert.True(response.StatusCode == HttpStatusCode.OK && body.Contains("\"name\":\"Call back\""), response.StatusCode + body);
        await tasks.Received().Search(Arg.Is<TaskFilter>(f => f.Name != null && f.Name.Values.SequenceEqual(new[] { "Call back" })));
    }
}
