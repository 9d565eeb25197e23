/*
 * Checks custom record search, read by iid, and field definitions against a repository fake taken
 * from the in-development factory. Each stub matches only the filter the request should produce,
 * so a wrongly built filter leaves the expected fields out of the body.
 */
using System.Net;
using System.Net.Http.Json;
using NSubstitute;
using NSubstitute.ClearExtensions;
using Obverel.Domain.DataAccess.Repository.CustomRecordTables.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.CustomRecordTable;
using Xunit;
using static Obverel.ApiV2.Tests.JobCalls;

namespace Obverel.ApiV2.Tests;

/// <summary>Custom record tables over HTTP past the licence check, as the admin user, on a repository fake holding made-up records.</summary>
public class CustomRecordTableJobTests : IClassFixture<InDevelopmentApiV2Factory>
{
    /// <summary>
    /// Holds what Reset returns, typed as the licensed factory.
    /// </summary>
    private readonly LicensedApiV2Factory _factory;
    private readonly ICustomRecordRepository _records;

    public CustomRecordTableJobTests(InDevelopmentApiV2Factory factory)
    {
        _factory = factory.Reset();
        _records = factory.Fake<ICustomRecordRepository>();
        // The fake is a singleton shared by every test of the fixture, so its stubs and recorded
        // calls are cleared for each test.
        _records.ClearSubstitute();
    }

    /// <summary>
    /// Field1 and Field50 are both set, and each test looks for them by name in the JSON.
    /// </summary>
    private static Paged<ExistingCustomRecords> Rack() => new(1, new ExistingCustomRecords { Id = 9, Field1 = "Rack 4", Field50 = "Basement" });

    [Fact]
    public async Task RecordsAreSearchedByAField()
    {
        // The request's field1 criterion must arrive as a filter on Field1 whose only value is the
        // one sent.
        _records.Search(Arg.Is<CustomRecordsFilter>(x => x.Field1.Values.Single() == "Rack 4")).Returns(Rack());

        var response = await _factory.Client().PostAsJsonAsync("/CustomRecordTables/Search", new { field1 = new { type = 0, values = new[] { "Rack 4" } } });

        var body = await Body(response);
        Assert.Contains("\"iid\":9", body);
        Assert.Contains("\"field1\":\"Rack 4\"", body);
        Assert.Contains("\"field50\":\"Basement\"", body);
    }

    [Fact]
    public async Task ARecordIsReadByItsIid()
    {
        // The iid 9 from the route must arrive as the filter's only Id value.
        _records.Search(Arg.Is<CustomRecordsFilter>(x => x.Id.Values.Single() == 9)).Returns(Rack());

        var response = await _factory.Client().GetAsync("/CustomRecordTables/9");

        Assert.Contains("\"field1\":\"Rack 4\"", await Body(response));
    }

    [Fact]
    public async Task TheDefinitionsGiveTheFieldLabels()
    {
        _records.GetCustomRecordsDefinitions().Returns(new CustomRecordsDefinitions { TableLabel = "Racks", Field1Label = "Name", Field50Label = "Room" });

        var response = await _factory.Client().GetAsync("/CustomRecordTables/Definitions");

        var body = await Body(response);
        Assert.Contains("\"tableLabel\":\"Racks\"", body);
        Assert.Contains("\"field1Label\":\"Name\"", body);
        Assert.Contains("\"field50Label\":\"Room\"", body);
    }
}
