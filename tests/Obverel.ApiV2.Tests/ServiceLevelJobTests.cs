/*
 * Checks the service level and agreement endpoints on a reset in-development factory whose
 * repositories are NSubstitute fakes, cleared before each test. Tests send JSON with the standard
 * client helpers, read the reply through Body with the expected status, and search the raw text
 * for fields. Agreement tests arrange that the referenced service level, severity and client
 * exist. They then match Create, Update or Search on the mapped values: the numeric client type in
 * the request becomes the text Org, Asset or Group that the repository sees, and the text coming
 * back becomes a number again.
 */
using System.Net;
using System.Net.Http.Json;
using NSubstitute;
using NSubstitute.ClearExtensions;
using Obverel.Domain.DataAccess.Repository.DateAndTime.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.SLA.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Organization;
using Obverel.Domain.Models.SLA.ServiceLevelAgreements;
using Obverel.Domain.Models.SLA.ServiceLevels;
using Xunit;
using static Obverel.ApiV2.Tests.JobCalls;

namespace Obverel.ApiV2.Tests;

/// <summary>
/// Service levels and service level agreements over HTTP past the licence check, as the admin user, on repository fakes
/// holding made-up data. Every action carries [BlockWhenNotInDevelopment]: the factory sets FEATURE_INDEV.
/// </summary>
public class ServiceLevelJobTests : IClassFixture<InDevelopmentApiV2Factory>
{
    private readonly LicensedApiV2Factory _factory;
    private readonly IServiceLevelRepository _serviceLevels;
    private readonly IServiceLevelAgreementRepository _agreements;

    public ServiceLevelJobTests(InDevelopmentApiV2Factory factory)
    {
        // Reset gives the factory the tests use. The fakes read after it are the ones cleared
        // below.
        _factory = factory.Reset();
        _serviceLevels = factory.Fake<IServiceLevelRepository>();
        _agreements = factory.Fake<IServiceLevelAgreementRepository>();
        // ClearSubstitute with no options drops both arranged returns and recorded calls. Nothing
        // set or received in an earlier test of the shared class fixture therefore carries over.
        foreach (var fake in new object[] { _serviceLevels, _agreements, factory.Fake<ISeverityRepository>(), factory.Fake<IOrganizationRepository>() })
        {
            fake.ClearSubstitute();
        }
    }

    /// <summary>
    /// A stored agreement for service level 8, severity 3 and client 12. clientType holds the
    /// repository's text form.
    /// </summary>
    private static ViewServiceLevelAgreement Agreement(int id, string clientType) => new()
    {
        Id = id, ServiceLevelIid = 8, ClientType = clientType, ClientIid = 12, DefaultSeverityIid = 3,
        StartDate = new DateTime(2025, 1, 1), EndDate = new DateTime(2025, 12, 31)
    };

    /// <summary>The body of an agreement: service level 8, severity 3, client 12 of the given type (0 Org, 1 Asset, 2 Group).</summary>
    private static object AgreementBody(int clientType) => new
    {
        serviceLevelIid = 8, clientType, clientIid = 12, severityIid = 3, startDate = "2025-01-01T00:00:00", endDate = "2025-12-31T00:00:00"
    };

    /// <summary>The service level 8, the severity 3 and the organization 12 exist.</summary>
    private void AgreementPartsExist()
    {
        _serviceLevels.DoAllExist(Arg.Is<List<int>>(x => x.Single() == 8)).Returns(true);
        _factory.Fake<ISeverityRepository>().DoAllExist(Arg.Is<List<int>>(x => x.Single() == 3)).Returns(true);
        _factory.Fake<IOrganizationRepository>().GetOrganizationAsync(12).Returns(new ExistingOrganization { Id = 12 });
    }

    [Fact]
    public async Task AServiceLevelIsCreatedAndGivenBackAsSaved()
    {
        // Matched only on the name and comment sent. It returns the new id 8, which the read-back
        // search below answers.
        _serviceLevels.Create(Arg.Is<ServiceLevelBase>(x => x.Name == "Gold" && x.Comment == "Round the clock"), "admin").Returns(8);
        _serviceLevels.Search(Arg.Is<ServiceLevelRootFilter>(x => x.Filter.Id.Values.Single() == 8)).Returns(new Paged<ViewServiceLevel>(1,
            new ViewServiceLevel { Id = 8, Name = "Gold", Comment = "Round the clock", CreatedDate = new DateTime(2025, 3, 4, 5, 6, 7) }));

        var response = await _factory.Client().PostAsJsonAsync("/ServiceLevels", new { name = "Gold", comment = "Round the clock" });

        var body = await Body(response, HttpStatusCode.Created);
        Assert.Contains("\"iid\":8", body);
        Assert.Contains("\"comment\":\"Round the clock\"", body);
        // A created date with no kind comes back with a +00:00 offset and the same clock time.
        Assert.Contains("\"createdDate\":\"2025-03-04T05:06:07+00:00\"", body);
    }

    [Fact]
    public async Task AServiceLevelDateMarkedUtcIsReadInTheSystemZone()
    {
        // Every time zone lookup answers Tokyo Standard Time, which is nine hours ahead of UTC.
        _factory.Fake<ITimeZoneRepository>().GetTimeZoneNameFromTimeZoneId(Arg.Any<int>()).Returns("Tokyo Standard Time");
        _serviceLevels.Search(Arg.Is<ServiceLevelRootFilter>(x => x.Filter.Id.Values.Single() == 8)).Returns(new Paged<ViewServiceLevel>(1,
            new ViewServiceLevel { Id = 8, Name = "Gold", CreatedDate = new DateTime(2025, 3, 4, 5, 6, 7, DateTimeKind.Utc) }));

        var response = await _factory.Client().GetAsync("/ServiceLevels/8");

        // The UTC mark is not honoured. 05:06:07 is taken as Tokyo time and converted to UTC, nine
        // hours earlier, which lands at 20:06:07 on the previous day.
        Assert.Contains("\"createdDate\":\"2025-03-03T20:06:07+00:00\"", await Body(response, HttpStatusCode.OK));
    }

    [Fact]
    public async Task AServiceLevelIsDeleted()
    {
        var response = await _factory.Client().DeleteAsync("/ServiceLevels/8");

        // The delete reply's data is the id that was deleted.
        Assert.Contains("\"data\":8", await Body(response, HttpStatusCode.OK));
        await _serviceLevels.Received().Delete(8, "admin");
    }

    [Fact]
    public async Task AnAgreementWithAnOrganizationIsCreated()
    {
        AgreementPartsExist();
        // The request's clientType 0 must reach Create as the text Org.
        _agreements.Create(Arg.Is<CreateServiceLevelAgreement>(x => x.ClientType == "Org" && x.ClientIid == 12 && x.SeverityIid == 3 && x.ServiceLevelIid == 8), "admin").Returns(40);
        _agreements.Search(Arg.Is<ServiceLevelAgreementRootFilter>(x => x.Filter.Id.Values.Single() == 40)).Returns(new Paged<ViewServiceLevelAgreement>(1, Agreement(40, "Org")));

        var response = await _factory.Client().PostAsJsonAsync("/ServiceLevelAgreements", AgreementBody(0));

        var body = await Body(response, HttpStatusCode.Created);
        Assert.Contains("\"iid\":40", body);
        Assert.Contains("\"clientType\":0", body);
        Assert.Contains("\"defaultSeverityIid\":3", body);
    }

    [Fact]
    public async Task AnAgreementIsMovedToAGroup()
    {
        AgreementPartsExist();
        // With client type 2, client 12 is a group, and it is arranged here as existing.
        _factory.Fake<IUserRepository>().DoesGroupExist(12).Returns(true);
        // Answers the read-back after the update with the row now of type Group.
        _agreements.Search(Arg.Is<ServiceLevelAgreementRootFilter>(x => x.Filter.Id.Values.Single() == 40)).Returns(new Paged<ViewServiceLevelAgreement>(1, Agreement(40, "Group")));

        var response = await _factory.Client().PutAsJsonAsync("/ServiceLevelAgreements/40", AgreementBody(2));

        Assert.Contains("\"clientType\":2", await Body(response, HttpStatusCode.OK));
        await _agreements.Received().Update(Arg.Is<UpdateServiceLevelAgreement>(x => x.Id == 40 && x.ClientType == "Group" && x.ClientIid == 12), "admin");
    }

    [Fact]
    public async Task AgreementsAreSearchedByClientType()
    {
        _agreements.Search(Arg.Is<ServiceLevelAgreementRootFilter>(x => x.Filter.ClientType.Values.Single() == "Asset"))
            .Returns(new Paged<ViewServiceLevelAgreement>(1, Agreement(41, "Asset")));

        // Client type 1 in the filter's values is searched for as the text Asset.
        var response = await _factory.Client().PostAsJsonAsync("/ServiceLevelAgreements/Search", new { filter = new { clientType = new { values = new[] { 1 } } } });

        var body = await Body(response, HttpStatusCode.OK);
        Assert.Contains("\"iid\":41", body);
        Assert.Contains("\"clientType\":1", body);
    }
}
