/*
 * Builds the dispatcher's dependencies and the fixed, ordered steps it uses to turn directory
 * users into user specifications. Services used later are stored in fields. Three application
 * parameters are listed so their enabled state can be queried. Two resolver delegate arrays split
 * the work around license validation: the first fills the values the license count needs, and the
 * second fills the remaining user properties. Each array runs in the order written, so reordering
 * its entries can leave a resolver reading values that are not set yet.
 */
using AutoMapper;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Resolvers;
using Obverel.Domain.Business.ActiveDirectory.Resolvers.Interfaces;
using Obverel.Domain.Business.LegacyValidation.Interfaces;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Infrastructure.Interfaces;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models.Licensing.Interfaces;

namespace Obverel.Domain.Business.ActiveDirectory.Dispatchers;

public partial class UserSpecificationSetGeneratorDispatcher
{
    /// <summary>
    /// The five injected resolvers (user id, existing user, location, department, display name) are
    /// not stored in fields. They are reached only through the delegates built below. The other
    /// mapping resolvers are static and referenced directly.
    /// </summary>
    public UserSpecificationSetGeneratorDispatcher(
        IActiveDirectoryApplicationMappingInteractor activeDirectoryApplicationMappingInteractor,
        IActiveDirectoryUserSearchInteractorFactory activeDirectoryUserSearchInteractorFactory,
        IApplicationFeatureParameterInteractor applicationFeatureParameterInteractor,
        IDomainSetValidatorAsync<ILicenseValidatableUserModel> licenseValidator,
        IMapper mapper,
        ILdapSettingsRepository ldapSettingsRepository,
        IActiveDirectoryScheduledImportRepository activeDirectoryScheduledImportRepository,
        ITracingInteractor tracingInteractor,
        IUserSpecificationSetPropertyValidator userSpecificationSetPropertyValidator,
        IWrappedUserIdResolver wrappedUserIdResolver,
        IExistingUserEntityPropertyResolver existingUserEntityPropertyResolver,
        ILocationMappingResolver locationMappingResolver,
        IDepartmentMappingResolver departmentMappingResolver,
        IDisplayNameResolver displayNameResolver)
    {
        // Only these nine dependencies are kept in fields. Each is assigned once here, and none is
        // checked for null.
        _activeDirectoryApplicationMappingInteractor = activeDirectoryApplicationMappingInteractor;
        _activeDirectoryUserSearchInteractorFactory = activeDirectoryUserSearchInteractorFactory;
        _applicationFeatureParameterInteractor = applicationFeatureParameterInteractor;
        _licenseValidator = licenseValidator;
        _mapper = mapper;
        _ldapSettingsRepository = ldapSettingsRepository;
        _activeDirectoryScheduledImportRepository = activeDirectoryScheduledImportRepository;
        _tracingInteractor = tracingInteractor;
        _userSpecificationSetPropertyValidator = userSpecificationSetPropertyValidator;

        // The location, department and organization table mapping parameters, matching by name the
        // first three post-licensing mapping resolvers.
        _applicationFeatureParametersToBeQueriedForEnabledState = new[]
        {
            Globals.ApplicationParameter.LocationTableMapping,
            Globals.ApplicationParameter.DepartmentTableMapping,
            Globals.ApplicationParameter.OrganizationTableMapping
        };

        // The license validator counts users by UserId, UserType, IsActive, IsMappedToExistingUser and ShouldBePersisted:
        // those come from the user id, existing user and account state resolvers (the account state needs the existing user first).
        _preLicensingValidationResolverDelegates = new[]
        {
            ResolverDelegateContainer.FromSynchronousResolver(wrappedUserIdResolver.Resolve),
            ResolverDelegateContainer.FromAsynchronousResolver(existingUserEntityPropertyResolver.ResolveAsync),
            ResolverDelegateContainer.FromSynchronousResolver(ActiveDirectoryAccountStateResolver.Resolve)
        };

        // The mappings fill the user's properties only; time zone, home page, list format and redirect keep an existing user's values.
        _postLicensingValidationResolverDelegates = new[]
        {
            ResolverDelegateContainer.FromAsynchronousResolver(locationMappingResolver.ResolveAsync),
            ResolverDelegateContainer.FromAsynchronousResolver(departmentMappingResolver.ResolveAsync),
            ResolverDelegateContainer.FromSynchronousResolver(OrganizationMappingResolver.Resolve),
            ResolverDelegateContainer.FromSynchronousResolver(UserTemplateMappingResolver.Resolve),
            ResolverDelegateContainer.FromSynchronousResolver(TimeZoneMappingResolver.Resolve),
            ResolverDelegateContainer.FromSynchronousResolver(HomePageMappingResolver.Resolve),
            ResolverDelegateContainer.FromSynchronousResolver(ListFormatMappingResolver.Resolve),
            ResolverDelegateContainer.FromSynchronousResolver(RedirectToUrlMappingResolver.Resolve),
            ResolverDelegateContainer.FromSynchronousResolver(UserDefinedFieldsResolver.Resolve),
            ResolverDelegateContainer.FromAsynchronousResolver(displayNameResolver.ResolveAsync)
        };
    }
}
