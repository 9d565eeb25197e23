/*
 * Tests UserSpecificationSetGeneratorDispatcher with real resolvers, a real property validator and
 * an AutoMapper configuration loaded from the dispatcher's assembly. The LDAP server is faked to
 * return one entry for "jane doe". The user repository returns an existing active agent "jane.doe"
 * who uses Active Directory authentication. Display names follow "First Last". The license
 * validator returns one shared result whose IsValid each test sets before it generates the set.
 */
using AutoMapper;
using NSubstitute;
using Obverel.Domain.Business.ActiveDirectory.Dispatchers;
using Obverel.Domain.Business.ActiveDirectory.Interactors;
using Obverel.Domain.Business.ActiveDirectory.Interactors.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Business.ActiveDirectory.Resolvers;
using Obverel.Domain.Business.LegacyValidation;
using Obverel.Domain.Business.LegacyValidation.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.Common.Resolvers.User;
using Obverel.Domain.DataAccess.Infrastructure.Interactors;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Models.IdentityManagement;
using Obverel.Domain.Models.Licensing.Interfaces;
using Obverel.Domain.Models.Permissions;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Errors;
using Xunit;
using Text = Obverel.Domain.Business.ActiveDirectory.Models.AccessedActiveDirectoryProperties.Text;

namespace Obverel.Domain.Business.Tests.Users;

/// <summary>Generating user specifications from Active Directory: searched (LDAP faked), resolved, licensed, then mapped; the database is faked.</summary>
public class UserSpecificationSetGeneratorTests
{
    private readonly IDomainSetValidatorAsync<ILicenseValidatableUserModel> _licenseValidator = Substitute.For<IDomainSetValidatorAsync<ILicenseValidatableUserModel>>();
    private readonly IDomainValidationResults _licenseResult = Substitute.For<IDomainValidationResults>();
    private readonly UserSpecificationSetGeneratorDispatcher _dispatcher;

    public UserSpecificationSetGeneratorTests()
    {
        // Every Text property starts as null, and only the account name, given name and surname
        // are filled in.
        var properties = Enum.GetValues<Text>().ToDictionary(p => p, _ => (string)null);
        (properties[Text.SamAccountName], properties[Text.GivenName], properties[Text.Sn]) = ("jane doe", "Jane", "Doe");
        var ldapServer = Substitute.For<ILdapServer>();
        // Only a filter that contains "sAMAccountName=jane doe" gets the entry; other searches
        // return the substitute's default.
        ldapServer.SearchForMultipleEntities(Arg.Is<string>(f => f.Contains("sAMAccountName=jane doe")), null, Arg.Any<string[]>())
            .Returns(new[] { new SearchResultContainer(properties, new string[0], null, "S-1", 513, 0x200, null, null, "corp") });
        var searchFactory = Substitute.For<IActiveDirectoryUserSearchInteractorFactory>();
        // Connection id 4 is used for both the search and the mappings, and the generator is
        // called with the same id.
        searchFactory.FromServerIdAsync(4).Returns(new ActiveDirectoryUserSearchInteractor(ldapServer, UserType.EndUser));

        var mappings = Substitute.For<IActiveDirectoryApplicationMappingInteractor>();
        // The mapping container holds no user mappings.
        mappings.GenerateActiveDirectoryMappingContainerForActiveDirectoryConnectionIdAsync(4).Returns(new ActiveDirectoryMappingContainer(4, null, new ViewActiveDirectoryUserMapping[0]));
        var parameters = Substitute.For<IParametersRepository>();
        // With "First Last", given name Jane and surname Doe give the display name "Jane Doe".
        parameters.GetParameterValueAsString(Globals.ApplicationParameter.DisplayName).Returns("First Last");
        var users = Substitute.For<IUserRepository>();
        // Any filter returns the existing user. The generated spec takes that user's id,
        // "jane.doe", and the Agent type, even though the search interactor was built for end
        // users.
        users.Get(Arg.Any<UserFilter>(), Permission.None)
            .Returns(new List<User> { new() { Id = "jane.doe", IsActive = true, IsAgent = true, AuthenticationType = (int)UserAuthenticationType.Ad } });
        _licenseValidator.ValidateSetAsync(Arg.Any<IEnumerable<ILicenseValidatableUserModel>>()).Returns(_licenseResult);

        var tracing = new TracingInteractor();
        _dispatcher = new UserSpecificationSetGeneratorDispatcher(mappings, searchFactory, new ApplicationFeatureParameterInteractor(parameters), _licenseValidator,
            new MapperConfiguration(c => c.AddMaps(typeof(UserSpecificationSetGeneratorDispatcher).Assembly)).CreateMapper(),
            Substitute.For<ILdapSettingsRepository>(), Substitute.For<IActiveDirectoryScheduledImportRepository>(), tracing, new UserSpecificationSetPropertyValidator(),
            new WrappedUserIdResolver(tracing, new UserIdResolver(tracing)), new ExistingUserEntityPropertyResolver(users),
            new LocationMappingResolver(Substitute.For<ILocationsRepository>()), new DepartmentMappingResolver(Substitute.For<IDepartmentRepository>()),
            new DisplayNameResolver(parameters));
    }

    [Fact]
    public async Task Active_Directory_user_is_resolved_against_the_existing_user_licensed_and_mapped()
    {
        _licenseResult.IsValid.Returns(true);

        var set = await _dispatcher.GenerateUserSpecificationSetForUserIdAsync(4, "jane doe");

        var user = Assert.Single(set);
        // The spec takes its identity and type from the existing user and is marked as mapped to
        // it.
        Assert.Equal(("jane.doe", "Jane Doe", true, true, UserType.Agent), (user.UserId, user.DisplayName, user.IsActive, user.IsMappedToExistingUser, user.UserType));
        // The validator sees exactly one model: the resolved agent, flagged to be persisted.
        await _licenseValidator.Received(1).ValidateSetAsync(Arg.Is<IEnumerable<ILicenseValidatableUserModel>>(s => s.Single().UserId == "jane.doe" && s.Single().UserType == UserType.Agent && s.Single().ShouldBePersisted));
    }

    [Fact]
    public async Task Licence_refusal_stays_on_the_generated_set()
    {
        _licenseResult.IsValid.Returns(false);
        // The license refusal comes back as an error on the returned set, not as an exception.
        _licenseResult.ValidationErrorContainer.Returns(new ErrorContainer("Agent license count exceeded."));

        var set = await _dispatcher.GenerateUserSpecificationSetForUserIdAsync(4, "jane doe");

        Assert.Contains(set.Errors, e => e.Message == "Agent license count exceeded.");
    }
}
