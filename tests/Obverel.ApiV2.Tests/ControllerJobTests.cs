using Microsoft.AspNetCore.Mvc.Infrastructure;
using NSubstitute;
using Obverel.ApiV2.Core.Models.Authentication;
using Obverel.ApiV2.Site.Controllers;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>
/// Jobs through their controller as the program resolves it (database boundary faked, licence not granted).
/// </summary>
public class ControllerJobTests : IClassFixture<ApiV2Factory>
{
    private readonly ApiV2Factory _factory;

    public ControllerJobTests(ApiV2Factory factory)
    {
        _factory = factory;
    }

    private static int? Status(object result) => (result as IStatusCodeActionResult)?.StatusCode;

    [Fact]
    public async Task AuthenticateRefusesAnEmptyUserName()
    {
        var result = await _factory.Controller<AuthenticateController>().Login(new AuthenticationUser { Username = "", Password = "" });

        Assert.Equal(401, Status(result.Result));
    }

    [Fact]
    public async Task DeletingALocationIsHandedToItsRepository()
    {
        var result = await _factory.Controller<LocationsController>().Delete(987654);

        Assert.Equal(200, Status(result));
        await _factory.Fake<ILocationsRepository>().Received().Delete(987654, "admin");
    }

    [Fact]
    public async Task SystemSettingsAreRead()
    {
        var result = await _factory.Controller<SystemController>().GetSystemSettings();

        Assert.Equal(200, Status(result));
        await _factory.Fake<ICachedParametersRepository>().Received().GetApplicationFeatureState();
    }
}
