using System.Linq.Expressions;
using System.Net;
using NSubstitute;
using Obverel.API.Data.Models.Models.LocationModels;
using Obverel.API.Data.Models.Models.MenuItemModels;
using Obverel.API.Data.Models.Models.ServiceLevelAgreementModels;
using Obverel.API.Data.Models.Models.ServiceLevelModels;
using Obverel.API.Data.Models.Models.ServiceLevelSeverityModels;
using Obverel.API.Core;
using Owin;
using Xunit;

namespace Obverel.API.Tests;

public class ApiV1Tests
{
    [Fact]
    public async Task MenuItemIsReadByItsID()
    {
        ApiV1Server.Repository<MenuItem>().SingleOrDefaultAsync(Arg.Any<Expression<Func<MenuItem, bool>>>())
            .Returns(new MenuItem { RecordID = 7, MenuID = 2, MenuName = "Reports", MenuPage = "reports.aspx" });

        var body = await (await ApiV1Server.GetAsync("v1/menuItems/7")).Content.ReadAsStringAsync();

        Assert.Contains("Reports", body);
    }

    [Fact]
    public async Task ServiceLevelsServiceLevelAgreementsAndSeveritiesAreReadByID()
    {
        ApiV1Server.Repository<ServiceLevel>().SingleOrDefaultAsync(Arg.Any<Expression<Func<ServiceLevel, bool>>>()).Returns(new ServiceLevel { SLID = 3, ServiceLevel_ = "Gold" });
        ApiV1Server.Repository<ServiceLevelAgreement>().SingleOrDefaultAsync(Arg.Any<Expression<Func<ServiceLevelAgreement, bool>>>()).Returns(new ServiceLevelAgreement { SLAID = 4, SLID = 3, ClientID = 1 });
        ApiV1Server.Repository<ServiceLevelSeverity>().SingleOrDefaultAsync(Arg.Any<Expression<Func<ServiceLevelSeverity, bool>>>()).Returns(new ServiceLevelSeverity { SeverityID = 5, Severity = "High" });

        Assert.Contains("Gold", await (await ApiV1Server.GetAsync("v1/serviceLevels/3")).Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.OK, (await ApiV1Server.GetAsync("v1/serviceLevelAgreements/4")).StatusCode);
        Assert.Contains("High", await (await ApiV1Server.GetAsync("v1/servicelevelseverities/5")).Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task LocationIsReadByItsID()
    {
        ApiV1Server.Repository<Location>().SingleOrDefaultAsync(Arg.Any<Expression<Func<Location, bool>>>())
            .Returns(new Location { LocationID = "HQ", LocationName = "Head office" });

        var response = await ApiV1Server.GetAsync("v1/locations/HQ");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains("Head office", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task UnknownPathIsAnsweredByTheErrorsController()
    {
        var response = await ApiV1Server.GetAsync("v1/no/such/path");

        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
    }

    [Fact]
    public async Task MalformedIdListAndUnknownEnumNameAreRefusedAsBadRequests()
    {
        Assert.Equal("6", await (await ApiV1Server.GetAsync("v1/test/ids?ids=1,2,3")).Content.ReadAsStringAsync());
        Assert.Equal(HttpStatusCode.BadRequest, (await ApiV1Server.GetAsync("v1/test/ids?ids=1,x,3")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await ApiV1Server.GetAsync("v1/test/day/Someday")).StatusCode);
    }

    [Fact]
    public async Task RequestWithoutALicenceIsRefusedByTheOwinPipeline()
    {
        var reached = false;
        var pipeline = ApiV1Server.OwinApp.Build(new Terminal(() => reached = true));
        var context = new Microsoft.Owin.OwinContext(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, "http://localhost/v1/menuItems/"));

        await pipeline.Invoke(context);

        Assert.False(reached);
        Assert.Equal(HttpStatusCode.Forbidden, context.Response.StatusCode);
    }

    private sealed class Terminal(Action onReached) : Microsoft.Owin.OwinMiddleware(null)
    {
        public override Task Invoke(Microsoft.Owin.IOwinContext context)
        {
            onReached();
            return Task.CompletedTask;
        }
    }
}
