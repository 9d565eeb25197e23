using System.Net;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using NSubstitute;
using Obverel.Domain.DataAccess.Repository.HoursOfOperation;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Assets.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Visibility.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Asset;
using Obverel.Domain.Models.HoursOfOperations;
using Obverel.Domain.Models.Issue;
using Obverel.Domain.Models.Issue.Visibility;
using Obverel.Domain.Models.IssueForm;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>Issue jobs over HTTP past the licence check, on faked issue, issue form and hours-of-operation repositories.</summary>
public class IssueJobTests : IClassFixture<LicensedApiV2Factory>
{
    private readonly LicensedApiV2Factory _factory;

    public IssueJobTests(LicensedApiV2Factory factory)
    {
        _factory = factory.Reset();
    }

    [Theory]
    [InlineData("/Issues/Search")]
    [InlineData("/Issues/7")]
    public async Task AnOpenIssueSubmittedWeeksAgoAnswersItsDataAndTimeOpen(string route)
    {
        _factory.Fake<IIssueVisibilityRepository>().GetRequiredUserDetails("admin").Returns(new UserDetails { UserId = "admin" });
        _factory.Fake<IHoursOfOperationRepository>().GetHoursOfOperation()
            .Returns(new ViewHoursOfOperation { WorkdayBegins = "00:00", WorkdayEnds = "23:59", NonWorkingDays = [] });
        _factory.Fake<IHoursOfOperationRepository>().GetHolidays().Returns(new List<DateTime>());
        _factory.Fake<IIssueAssetRepository>().Search(default, default).ReturnsForAnyArgs(new Paged<ViewAsset>(0));
        _factory.Fake<ICustomScreenRepository>().GetDefault()
            .Returns(new ViewIssueForm { Fields = [new ViewIssueFormField { FieldId = 73 }] });
        _factory.Fake<ICustomScreenRepository>().Search(Arg.Any<AdvancedIssueFormRootFilter>()).Returns(new Paged<ViewIssueForm>(0));
        _factory.Fake<IIssueRepository>().Search(Arg.Any<AdvancedIssueRootFilter>(), Arg.Any<IssueVisibilitySettings>())
            .Returns(new Paged<ViewIssue>(1, [new ViewIssue { Iid = 7, IssueNumber = 7, IsOpen = true, Subject = "Printer jams", SubmittedDate = DateTime.Now.AddDays(-21) }]));

        var client = _factory.Client("admin");
        var response = route.EndsWith("Search") ? await client.PostAsJsonAsync(route, new { }) : await client.GetAsync(route);

        var body = await response.Content.ReadAsStringAsync();
        Assert.True(response.StatusCode == HttpStatusCode.OK, response.StatusCode + body);
        Assert.Contains("\"iid\":7", body);
        Assert.Contains("\"subject\":\"Printer jams\"", body);
        var timeOpen = Regex.Match(body, "\"totalTimeOpen\":\"([^\"]+)\"");
        Assert.True(timeOpen.Success && TimeSpan.Parse(timeOpen.Groups[1].Value) > TimeSpan.Zero, body);
    }
}
