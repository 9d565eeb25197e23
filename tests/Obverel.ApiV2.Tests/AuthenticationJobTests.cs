/*
 * Checks against the licensed factory that a client made for admin reaches the regions search and
 * a client made for an unknown user is refused.
 */
using System.Net;
using System.Net.Http.Json;
using NSubstitute;
using Obverel.Domain.DataAccess.Repository.Regions.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Region;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>Requests over HTTP past the licence check: who the program lets in.</summary>
public class AuthenticationJobTests : IClassFixture<LicensedApiV2Factory>
{
    private readonly LicensedApiV2Factory _factory;

    public AuthenticationJobTests(LicensedApiV2Factory factory)
    {
        // Reset returns the factory itself, so the shared fixture is cleared and stored in one
        // step.
        _factory = factory.Reset();
    }

    [Fact]
    public async Task AValidApiKeyIsLetInAndAnUnknownOneRefused()
    {
        _factory.Fake<IRegionsRepository>().Search(Arg.Any<RegionFilter>())
            .Returns(new Paged<ViewRegion>(1, [new ViewRegion { Iid = 4, Name = "North" }]));

        var admitted = await _factory.Client("admin").PostAsJsonAsync("/Regions/Search", new { });
        var refused = await _factory.Client("stranger").PostAsJsonAsync("/Regions/Search", new { });

        var body = await admitted.Content.ReadAsStringAsync();
        // The status and body form the failure message, so a refusal shows why it happened.
        Assert.True(admitted.StatusCode == HttpStatusCode.OK && body.Contains("\"North\""), admitted.StatusCode + body);
        Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
    }
}
