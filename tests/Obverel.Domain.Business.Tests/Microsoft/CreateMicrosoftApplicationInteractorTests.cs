/*
 * Creates a Microsoft application that asks for a new certificate. It uses the real validator and
 * a real CertificateManager over a faked secure storage, with the repository, claims and time zone
 * lookups faked. The repository captures the row it is given on Create and hands that same row
 * back from Search, so the reply reflects what was saved. The test checks that the saved auth
 * method, Certificate, is what the response carries.
 */
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Microsoft;
using Obverel.Domain.Business.Microsoft.Validators;
using Obverel.Domain.Business.SecureStorage;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.DataAccess.Repository.DateAndTime.Interfaces;
using Obverel.Domain.DataAccess.Repository.Microsoft.Interfaces;
using Obverel.Domain.Models;
using Obverel.Domain.Models.Authorization;
using Obverel.Domain.Models.Microsoft;
using Obverel.Domain.SecureStorage.Interfaces;
using Xunit;

namespace Obverel.Domain.Business.Tests.Microsoft;

/// <summary>Microsoft applications created with a new certificate; the repositories and the secure storage are faked.</summary>
public class CreateMicrosoftApplicationInteractorTests
{
    [Fact]
    public async Task Created_application_is_returned_with_its_saved_auth_method()
    {
        MicrosoftApplicationRow saved = null;
        var applications = Substitute.For<IMicrosoftApplicationRepository>();
        applications.Create(Arg.Do<MicrosoftApplicationRow>(row => saved = row), "admin").Returns(Guid.NewGuid());
        // The lambda defers building the page until Search is called, after Create has set saved.
        // A plain value would be built now, while saved is still null.
        applications.Search(Arg.Any<AdvancedMicrosoftApplicationFilter>()).Returns(_ => new Paged<MicrosoftApplicationRow>(1, [saved]));
        var timeZones = Substitute.For<ITimeZoneRepository>();
        // The acting user's time zone is UTC.
        timeZones.GetTimeZoneNameFromUserId("admin").Returns("UTC");
        var claims = Substitute.For<IClaimsAuthorizer>();
        // The create claim is granted for any user.
        claims.Authorize(AuthorizationClaim.Create_MicrosoftApplication, Arg.Any<IUserIds>()).Returns(true);
        var user = Substitute.For<IUserIds>();
        user.Id.Returns("admin");
        var secureStorage = Substitute.For<ISecureStorage>();
        var interactor = new CreateMicrosoftApplicationInteractor(applications, Substitute.For<IApplicationParameterInteractor>(), secureStorage, claims, new CreateMicrosoftApplicationValidator(),
            NullLogger<CreateMicrosoftApplicationInteractor>.Instance, new CertificateManager(secureStorage, NullLogger<CertificateManager>.Instance), timeZones);

        var response = await interactor.Create(new CreateMicrosoftApplication
        {
            Name = "Mail", AzureInstanceType = 1, TenantId = "tenant", ClientId = "client", AuthMethod = MicrosoftApplicationAuthMethod.Certificate, ShouldCreateCertificate = true
        }, user);

        Assert.True(response.IsSuccess);
        Assert.Equal(MicrosoftApplicationAuthMethod.Certificate, response.Data.AuthMethod);
    }
}
