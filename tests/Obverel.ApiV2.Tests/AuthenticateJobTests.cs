/*
 * Adds sign-in by password to the in-development factory and checks the full round trip. A wrong
 * password is refused, the right one yields a token, and a Bearer request carrying that token
 * reaches a controller. The stored password row is produced with the program's own default hasher,
 * so sign-in checks it the same way it would check a real row.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Obverel.Domain.Business.Passwords.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Regions.Interfaces;
using Obverel.Domain.DataAccess.Repository.Users.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Region;
using Obverel.Domain.Models.User;
using Xunit;

namespace Obverel.ApiV2.Tests;

/// <summary>
/// The licensed program with sign-in by password on, as the configuration turns it on: the Authenticate action
/// (<c>FEATURE_INDEV</c>), Bearer tokens beside API keys (<c>UsePassiveJwtMode</c>) and the key that signs them (<c>SessionSigningKey:Key</c>).
/// </summary>
public class SignInApiV2Factory : InDevelopmentApiV2Factory
{
    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        // The signing key is 48 bytes valued 1 to 48 and encoded as base64, so every run signs
        // tokens with the same key.
        builder.UseSetting("UsePassiveJwtMode", "true")
            .UseSetting("SessionSigningKey:Key", Convert.ToBase64String(Enumerable.Range(1, 48).Select(i => (byte)i).ToArray()));
        base.ConfigureWebHost(builder);
    }
}

/// <summary><c>POST /Authenticate</c>: a user name and password for a token that later requests are let in with.</summary>
public class AuthenticateJobTests : IClassFixture<SignInApiV2Factory>
{
    private readonly SignInApiV2Factory _factory;

    public AuthenticateJobTests(SignInApiV2Factory factory)
    {
        _factory = factory;
        // The fixture, and with it its fakes, is shared by every test in the class, so it is reset
        // each time an instance is built.
        _factory.Reset();
    }

    [Fact]
    public async Task ARightPasswordGivesATokenThatALaterRequestIsLetInWithAndAWrongOneIsRefused()
    {
        using (var scope = _factory.Services.CreateScope())
        {
            var stored = scope.ServiceProvider.GetRequiredService<IPasswordHasherFactory>().GetDefaultHasher().HashPassword("correct horse");
            // Password rows are keyed by user number 7, which the user stub below gives to admin.
            _factory.Fake<IUserPasswordRepository>().GetPasswordsByUserNbr(7).Returns([new ViewUserPassword
            {
                UserNbr = 7, Hash = stored.Hash, Salt = stored.Salt, WorkFactor = stored.WorkFactor, HasherId = stored.HasherId, CreatedDate = DateTime.Now
            }]);
        }

        // The user is active and may log in, and it ties the name sent as username to user number
        // 7.
        _factory.Fake<IUserRepository>().GetById("admin").Returns(new User { Id = "admin", UserNumber = 7, IsActive = true, CanLogin = true });
        _factory.Fake<IRegionsRepository>().Search(Arg.Any<RegionFilter>()).Returns(new Paged<ViewRegion>(1, [new ViewRegion { Iid = 4, Name = "North" }]));
        var client = _factory.CreateClient();

        var wrong = await client.PostAsJsonAsync("/Authenticate", new { username = "admin", password = "battery staple" });
        var signIn = await client.PostAsJsonAsync("/Authenticate", new { username = "admin", password = "correct horse" });
        // The token is read only after a success. Otherwise it stays null, and the assertion below
        // reports the sign-in status and body.
        var token = signIn.IsSuccessStatusCode ? (await signIn.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("token").GetString() : null;
        // The header is set on the client itself, so the following request carries the token.
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        var later = await client.PostAsJsonAsync("/Regions/Search", new { });

        Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
        Assert.True(token != null, signIn.StatusCode + " " + await signIn.Content.ReadAsStringAsync());
        var body = await later.Content.ReadAsStringAsync();
        Assert.True(later.StatusCode == HttpStatusCode.OK && body.Contains("\"North\""), later.StatusCode + body);
    }
}
