/*
 * Checks against the licensed factory that reading a configuration item by iid runs the repository
 * search and maps its result into the JSON response.
 */
using System.Net;
using NSubstitute;
using Obverel.Domain.DataAccess.Repository.ConfigurationItems.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.ConfigurationItems;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>Configuration item jobs over HTTP past the licence check, on a faked configuration item repository.</summary>
public class ConfigurationItemJobTests : IClassFixture<LicensedApiV2Factory>
{
    private readonly LicensedApiV2Factory _factory;

    public ConfigurationItemJobTests(LicensedApiV2Factory factory)
    {
        _factory = factory.Reset();
    }

    [Fact]
    public async Task GetByIidAnswersTheItemsIidAndName()
    {
        // The stub answers any filter, so only the route and the mapping are under test.
        _factory.Fake<IConfigurationItemRepository>().Search(Arg.Any<ConfigurationItemRootFilter>())
            .Returns(new Paged<ViewConfigurationItem>(1, [new ViewConfigurationItem { Id = 12, Name = "Mail server", Type = "Server", IsActive = true }]));

        var response = await _factory.Client("admin").GetAsync("/ConfigurationItems/12");

        var body = await response.Content.ReadAsStringAsync();
        Assert.True(response.StatusCode == HttpStatusCode.OK, response.StatusCode + body);
        // The item's Id appears under the name iid in the camel-cased JSON.
        Assert.Contains("\"iid\":12", body);
        Assert.Contains("\"name\":\"Mail server\"", body);
    }
}
