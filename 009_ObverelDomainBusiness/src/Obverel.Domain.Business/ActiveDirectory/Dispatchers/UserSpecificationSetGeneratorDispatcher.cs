/*
 * Builds sets of user specifications from Active Directory searches by user id, login name, email
 * address, a group or organizational unit path, or a stored scheduled import. Each public entry
 * point chooses a search delegate and passes it to one shared pipeline. The pipeline reads feature
 * flags and attribute mappings for the connection, runs the search, then applies the pre-licensing
 * resolvers, the license validation and the post-licensing resolvers, in that order. The resolvers
 * work on immutable containers that are cloned at each step. The resolved users are then mapped to
 * validated specifications, together with the location, department, organization and user template
 * values they carry.
 */
using System.Diagnostics;
using AutoMapper;
using Obverel.Domain.Business.ActiveDirectory.Extensions;
using Obverel.Domain.Business.ActiveDirectory.Interactors;
using static Obverel.Domain.Business.ActiveDirectory.Interactors.LdapServer;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Models;
using Obverel.Domain.Business.ActiveDirectory.Resolvers;
using Obverel.Domain.Business.LegacyValidation.Interfaces;
using Obverel.Domain.Common.ExtensionMethods;
using Obverel.Domain.Common.Globals;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Infrastructure.Interactors;
using Obverel.Domain.DataAccess.Infrastructure.Interfaces;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.Models.Filters.FieldFilters;
using Obverel.Domain.Models.IdentityManagement;
using Obverel.Domain.Models.IdentityManagement.Ldap;
using Obverel.Domain.Models.Licensing.Interfaces;
using Obverel.Domain.Models.User;
using Obverel.Domain.Models.User.Errors;
using Obverel.Domain.Models.User.Errors.Interfaces;

namespace Obverel.Domain.Business.ActiveDirectory.Dispatchers;

public partial class UserSpecificationSetGeneratorDispatcher : IUserSpecificationSetGeneratorDispatcher
{
    /// <summary>
    /// Resolvers run in sequence order before license validation, so any change they make to the
    /// user set is what the license validator sees.
    /// </summary>
    private readonly IEnumerable<ResolverDelegateContainer> _preLicensingValidationResolverDelegates;
    /// <summary>
    /// Resolvers run after license validation, so they receive the container whose error set
    /// already holds any licensing failure.
    /// </summary>
    private readonly IEnumerable<ResolverDelegateContainer> _postLicensingValidationResolverDelegates;
    /// <summary>
    /// Feature parameters read in one batch for each resolution; the department, location and
    /// organization table mapping flags are taken from the result.
    /// </summary>
    private readonly IEnumerable<Domain.Common.Globals.Globals.ApplicationParameter> _applicationFeatureParametersToBeQueriedForEnabledState;
    private readonly IActiveDirectoryApplicationMappingInteractor _activeDirectoryApplicationMappingInteractor;
    private readonly IActiveDirectoryUserSearchInteractorFactory _activeDirectoryUserSearchInteractorFactory;
    private readonly IApplicationFeatureParameterInteractor _applicationFeatureParameterInteractor;
    /// <summary>
    /// Validates the whole resolved user set at once; an invalid result becomes the error set of
    /// the resolution container.
    /// </summary>
    private readonly IDomainSetValidatorAsync<ILicenseValidatableUserModel> _licenseValidator;
    private readonly IMapper _mapper;
    /// <summary>
    /// Used both to find a server id for a single domain and to list every domain with its
    /// preferred server.
    /// </summary>
    private readonly ILdapSettingsRepository _ldapSettingsRepository;
    private readonly IActiveDirectoryScheduledImportRepository _activeDirectoryScheduledImportRepository;
    private readonly ITracingInteractor _tracingInteractor;
    /// <summary>
    /// Validates the mapped specifications; only the specifications it returns are placed in the
    /// output set.
    /// </summary>
    private readonly IUserSpecificationSetPropertyValidator _userSpecificationSetPropertyValidator;


    /// <summary>
    /// Returns whatever the repository yields for the id, including null; the scheduled-import
    /// entry point checks for null itself.
    /// </summary>
    private async Task<ViewActiveDirectoryScheduledImport> FetchActiveDirectoryScheduledImportForScheduledImportIdAsync(int scheduledImportId)
    { return await _activeDirectoryScheduledImportRepository.GetByID(scheduledImportId); }

    /// <summary>
    /// Builds a new search interactor for the connection id on every call; no interactor is cached
    /// between searches.
    /// </summary>
    private Task<ActiveDirectoryUserSearchInteractor> GenerateActiveDirectoryUserSearchInteractorForActiveDirectoryConnectionIdAsync(int activeDirectoryConnectionId) =>
        _activeDirectoryUserSearchInteractorFactory.FromServerIdAsync(activeDirectoryConnectionId);

    /// <summary>
    /// Shared step for every search kind: it creates the interactor for the connection, then runs
    /// the given delegate against it.
    /// </summary>
    private async Task<IEnumerable<ResolvableActiveDirectoryUser>> GenerateResolvableActiveDirectoryUserSetUsingActiveDirectoryUserSearchInteractorDelegateAsync(
        int activeDirectoryConnectionId, Func<ActiveDirectoryUserSearchInteractor, IEnumerable<ResolvableActiveDirectoryUser>> resolvableActiveDirectoryUserSetGeneratorDelegate)
    {
        var activeDirectoryUserSearchInteractor = await GenerateActiveDirectoryUserSearchInteractorForActiveDirectoryConnectionIdAsync(activeDirectoryConnectionId);
        // The delegate's result is passed through ToReadOnlyCollection before it goes back to the
        // resolution pipeline.
        return resolvableActiveDirectoryUserSetGeneratorDelegate(activeDirectoryUserSearchInteractor).ToReadOnlyCollection();
    }

    /// <summary>
    /// Reads the input as an absolute URI, for example an LDAP URI with a server part followed by a
    /// distinguished name. Input that is not an absolute URI yields (Unknown, null) and no path.
    /// </summary>
    public (LdapPathType, string) ExtractLdapPathTypeAndLdapPathFromDistinguishedName(string distinguishedName)
    {
        if (!Uri.TryCreate(distinguishedName, UriKind.Absolute, out var distinguishedNameUri))
            return (LdapPathType.Unknown, null);

        // The path is unescaped, with any fragment part kept, and the leading slash is removed so
        // that only the distinguished name is classified and returned.
        return ParseExtractedLdapPath(distinguishedNameUri.GetComponents(UriComponents.Path | UriComponents.Fragment, UriFormat.Unescaped).TrimStart('/'));
    }

    /// <summary>
    /// The returned path is the same string that was classified, so the search later runs on
    /// exactly the text whose type was chosen here.
    /// </summary>
    private (LdapPathType, string) ParseExtractedLdapPath(string extractedLdapPath) =>
        (LdapServer.DetermineLdapPathTypeFromLdapUriPathPart(extractedLdapPath), extractedLdapPath);

    /// <summary>
    /// Chooses the search to run from the path type. A group path uses the group search and an
    /// organizational unit path uses the distinguished-name search.
    /// </summary>
    private Func<ActiveDirectoryUserSearchInteractor, IEnumerable<ResolvableActiveDirectoryUser>>
        DetermineResolvableActiveDirectoryUserSetGeneratorDelegateForDistinguishedName(string distinguishedName)
    {
        var (ldapPathType, distinguishedNamePath) = ExtractLdapPathTypeAndLdapPathFromDistinguishedName(distinguishedName);

        return ldapPathType switch
        {
            LdapPathType.Group =>
                activeDirectorySearchInteractor => activeDirectorySearchInteractor.GetSearchResultContainerForGroup(distinguishedNamePath),
            LdapPathType.OrganizationalUnit =>
                activeDirectorySearchInteractor => activeDirectorySearchInteractor.GetSearchResultContainerForDistinguishedName(
                    distinguishedNamePath),
            var _ => activeDirectorySearchInteractor => Enumerable.Empty<ResolvableActiveDirectoryUser>()
        };
    }

    /// <summary>
    /// Has the (connection id, search text) form that GenerateUserSpecificationSetAsync expects, so
    /// it can be passed in as the resolution method.
    /// </summary>
    private Task<IEnumerable<ResolvableActiveDirectoryUser>> GenerateResolvableActiveDirectoryUserSetForDistinguishedNameAsync(int activeDirectoryConnectionId,
        string distinguishedName) =>
        GenerateResolvableActiveDirectoryUserSetUsingActiveDirectoryUserSearchInteractorDelegateAsync(activeDirectoryConnectionId,
            DetermineResolvableActiveDirectoryUserSetGeneratorDelegateForDistinguishedName(distinguishedName));


    /// <summary>
    /// The next three generators also have the (connection id, text) form; each one differs only in
    /// the search method it calls on the interactor.
    /// </summary>
    private Task<IEnumerable<ResolvableActiveDirectoryUser>>
        GenerateResolvableActiveDirectoryUserSetForUserIdAsync(int activeDirectoryConnectionId, string userId) =>
        GenerateResolvableActiveDirectoryUserSetUsingActiveDirectoryUserSearchInteractorDelegateAsync(activeDirectoryConnectionId,
            activeDirectorySearchInteractor => activeDirectorySearchInteractor.GetSearchResultContainerForUserId(userId));

    private Task<IEnumerable<ResolvableActiveDirectoryUser>>
        GenerateResolvableActiveDirectoryUserSetForEmailAddressAsync(int activeDirectoryConnectionId, string email) =>
        GenerateResolvableActiveDirectoryUserSetUsingActiveDirectoryUserSearchInteractorDelegateAsync(activeDirectoryConnectionId,
            activeDirectorySearchInteractor => activeDirectorySearchInteractor.GetSearchResultContainerForEmail(email));

    private Task<IEnumerable<ResolvableActiveDirectoryUser>>
        GenerateResolvableActiveDirectoryUserSetForLoginNameAsync(int activeDirectoryConnectionId, string loginName) =>
        GenerateResolvableActiveDirectoryUserSetUsingActiveDirectoryUserSearchInteractorDelegateAsync(
            activeDirectoryConnectionId, activeDirectorySearchInteractor => activeDirectorySearchInteractor.GetSearchResultContainerForUserLoginName(loginName));


    /// <summary>
    /// Supplies the attribute mappings for the connection that the resolvers apply to each user.
    /// </summary>
    private async Task<IActiveDirectoryMappingContainer> GenerateActiveDirectoryMappingContainerForActiveDirectoryConnectionIdAsync(int activeDirectoryConnectionId) =>
        await _activeDirectoryApplicationMappingInteractor.GenerateActiveDirectoryMappingContainerForActiveDirectoryConnectionIdAsync(activeDirectoryConnectionId);


    /// <summary>
    /// Order of work: the feature flags are read first, then the mapping container, and the
    /// directory search runs last. The resulting container always starts with an empty error set,
    /// so any errors come only from later resolvers or from license validation.
    /// </summary>
    private async Task<IActiveDirectoryResolutionContainer> GenerateActiveDirectoryResolutionContainerAsync(
        Func<int, string, Task<IEnumerable<ResolvableActiveDirectoryUser>>> resolveableActiveDirectoryUserSetGeneratorDelegate, int activeDirectoryConnectionId, string activeDirectorySearchText)
    {
        var applicationFeatureStateContainerDictionary = await _applicationFeatureParameterInteractor.GenerateApplicationFeatureParameterModelDictionaryForApplicationParameterSetAsync(
            _applicationFeatureParametersToBeQueriedForEnabledState);
 
        var activeDirectoryMappingContainer = await GenerateActiveDirectoryMappingContainerForActiveDirectoryConnectionIdAsync(activeDirectoryConnectionId);

        return new ActiveDirectoryResolutionContainer(
            await resolveableActiveDirectoryUserSetGeneratorDelegate(activeDirectoryConnectionId, activeDirectorySearchText),
            activeDirectoryMappingContainer, new ErrorContainerSet(Enumerable.Empty<IErrorContainer>().ToList()),
            ApplicationFeatureParameterInteractor.IsApplicationFeatureEnabled(Globals.ApplicationParameter.DepartmentTableMapping, applicationFeatureStateContainerDictionary),
            ApplicationFeatureParameterInteractor.IsApplicationFeatureEnabled(Globals.ApplicationParameter.LocationTableMapping, applicationFeatureStateContainerDictionary),
            ApplicationFeatureParameterInteractor.IsApplicationFeatureEnabled(Globals.ApplicationParameter.OrganizationTableMapping, applicationFeatureStateContainerDictionary));
    }


    /// <summary>
    /// Pairs the freshly built resolution container with the tracing interactor, which gives the
    /// form every resolver step receives.
    /// </summary>
    private async Task<IResolverDependencyContainer> GenerateResolverDependencyContainerAsync(
        Func<int, string, Task<IEnumerable<ResolvableActiveDirectoryUser>>> resolvableActiveDirectoryUserSetGeneratorDelegate,
        int activeDirectoryServerConnectionId, string activeDirectoryDistinguishedName) =>
        new ResolverDependencyContainer(await GenerateActiveDirectoryResolutionContainerAsync(resolvableActiveDirectoryUserSetGeneratorDelegate,
            activeDirectoryServerConnectionId, activeDirectoryDistinguishedName), _tracingInteractor);

    /// <summary>
    /// Folds the resolver list over the container in list order: each step's output container
    /// replaces the previous one through a clone. An empty list returns the input container
    /// unchanged.
    /// </summary>
    private async Task<IResolverDependencyContainer> ApplyResolverDelegatesAsync(IResolverDependencyContainer resolverDependencyContainer,
        IEnumerable<ResolverDelegateContainer> resolverDelegateContainerSet)
    {
        var resultResolverDependencyContainer = resolverDependencyContainer;

        foreach (var resolverDelegateContainer in resolverDelegateContainerSet)
        {
            // Each entry defines either an asynchronous or a synchronous resolver; the flag
            // chooses which delegate is invoked and whether the call is awaited.
            var resolvedActiveDirectoryResolutionContainer = resolverDelegateContainer.IsAsynchronousResolverDelegateDefined
                ? await resultResolverDependencyContainer.ActiveDirectoryResolutionContainer.ApplyResolverToResolutionContainerAsync(
                    resolverDelegateContainer.ResolverDelegateAsync, resolverDependencyContainer, _tracingInteractor)
                : resultResolverDependencyContainer.ActiveDirectoryResolutionContainer.ApplyResolverToResolutionContainer(resolverDelegateContainer.ResolverDelegateSync,
                    resolverDependencyContainer, _tracingInteractor);

            // The dependency container is cloned with the new resolution container and not
            // modified in place, so the container passed into this method stays unchanged.
            resultResolverDependencyContainer = resultResolverDependencyContainer.CloneUsingSubstituteActiveDirectoryResolutionContainer(resolvedActiveDirectoryResolutionContainer);
        }

        return resultResolverDependencyContainer;
    }

    /// <summary>
    /// Runs the license validator on the current user set and returns a clone whose resolution
    /// container keeps the same users. Its error set holds the one validation error container when
    /// validation fails, and is empty otherwise.
    /// </summary>
    private async Task<IResolverDependencyContainer> ApplyLicensingValidationAsync(IResolverDependencyContainer resolverDependencyContainer)
    {
        var validationResult = await _licenseValidator.ValidateSetAsync(resolverDependencyContainer.ActiveDirectoryResolutionContainer.ResolvableUserSet);

        return resolverDependencyContainer.CloneUsingSubstituteActiveDirectoryResolutionContainer(
            new ActiveDirectoryResolutionContainer(resolverDependencyContainer.ActiveDirectoryResolutionContainer,
                resolverDependencyContainer.ActiveDirectoryResolutionContainer.ResolvableUserSet,
                !validationResult.IsValid ? ErrorContainerSet.FromSingleErrorContainer(validationResult.ValidationErrorContainer) : ErrorContainerSet.Empty)
        );
    }


    /// <summary>
    /// The three phases must keep this order: pre-licensing resolvers, then license validation,
    /// then post-licensing resolvers, each phase taking the previous phase's output.
    /// </summary>
    private async Task<IResolverDependencyContainer> ApplyActiveDirectoryResolversAsync(IResolverDependencyContainer resolverDependencyContainer)
    {
        var resolverDependencyContainerWithPreLicensingResolversApplied = await ApplyResolverDelegatesAsync(resolverDependencyContainer, _preLicensingValidationResolverDelegates);
        var resolverDependencyContainerWithLicensingValidationApplied = await ApplyLicensingValidationAsync(resolverDependencyContainerWithPreLicensingResolversApplied);
        return await ApplyResolverDelegatesAsync(resolverDependencyContainerWithLicensingValidationApplied, _postLicensingValidationResolverDelegates);
    }

    /// <summary>
    /// AutoMapper turns each resolved user into a UserSpecification. The property validator then
    /// filters or adjusts the list, and the container's error set is carried into the result.
    /// </summary>
    private UserSpecificationSet GenerateUserSpecificationSetFromResolvableActiveDirectoryUserSet(IResolverDependencyContainer resolverDependencyContainer)
    {
        var resolvableUserSpecificationSet = _mapper.Map<IEnumerable<ResolvableActiveDirectoryUser>, IList<UserSpecification>>(resolverDependencyContainer.ActiveDirectoryResolutionContainer.ResolvableUserSet);

        return new UserSpecificationSet(_userSpecificationSetPropertyValidator.ValidateSet(resolvableUserSpecificationSet).ToList(),
            resolverDependencyContainer.ActiveDirectoryResolutionContainer.ErrorContainerSet);
    }

    /// <summary>
    /// Beside the specifications, collects the mapped location, department and organization values
    /// and the user template ids. Users without a value are skipped.
    /// </summary>
    private UserSpecificationSetAndMappedPropertySets
        GenerateUserSpecificationSetAndMappedPropertySetsFromResolvableActiveDirectoryUserSet(IResolverDependencyContainer resolverDependencyContainer)
    {
        var resolvableActiveDirectoryUserSet = resolverDependencyContainer.ActiveDirectoryResolutionContainer.ResolvableUserSet;

        var userSpecificationSet = GenerateUserSpecificationSetFromResolvableActiveDirectoryUserSet(resolverDependencyContainer);

        // These Where/Select chains are deferred LINQ queries; they are evaluated over the user
        // set only when the caller enumerates them.
        var locationMappedPropertySet = resolvableActiveDirectoryUserSet.Where(u => u.LocationMapping != null)
            .Select(u => u.LocationMapping);

        var departmentMappedPropertySet = resolvableActiveDirectoryUserSet.Where(u => u.DepartmentMapping != null)
            .Select(u => u.DepartmentMapping);

        var organizationMappedPropertySet = resolvableActiveDirectoryUserSet.Where(u => u.OrganizationMapping != null)
            .Select(u => u.OrganizationMapping);

        // Template ids are flattened across users with duplicates kept. For example, users with
        // ids [1,2] and [2] yield 1, 2, 2.
        var userTemplateMappedPropertySet = resolvableActiveDirectoryUserSet.Where(u => u.UserTemplateIdsForPermissionsAndObverelGroups != null && u.UserTemplateIdsForPermissionsAndObverelGroups.Any())
            .SelectMany(u => u.UserTemplateIdsForPermissionsAndObverelGroups);

        return new UserSpecificationSetAndMappedPropertySets(userSpecificationSet, locationMappedPropertySet, departmentMappedPropertySet, organizationMappedPropertySet, userTemplateMappedPropertySet);
    }

    /// <summary>
    /// Complete pipeline: build the containers and run the search, apply the resolvers and
    /// licensing in order, then map the result into specifications plus mapped property sets.
    /// </summary>
    private async Task<UserSpecificationSetAndMappedPropertySets> GenerateUserSpecificationSetAsync(
        Func<int, string, Task<IEnumerable<ResolvableActiveDirectoryUser>>> userSpecificationSetGeneratorResolutionMethod,
        int activeDirectoryConnectionId, string activeDirectorySearchText)
    {
        var resolverDependencyContainer = await GenerateResolverDependencyContainerAsync(userSpecificationSetGeneratorResolutionMethod,
            activeDirectoryConnectionId, activeDirectorySearchText);

        var resolvedResolverDependencyContainer = await ApplyActiveDirectoryResolversAsync(resolverDependencyContainer);

        return GenerateUserSpecificationSetAndMappedPropertySetsFromResolvableActiveDirectoryUserSet(resolvedResolverDependencyContainer);
    }
    
    /// <summary>
    /// Same as the first two stages of GenerateUserSpecificationSetAsync, but returns the resolved
    /// container without mapping it to specifications.
    /// </summary>
    private async Task<IResolverDependencyContainer> GenerateResolverDependencyContainerForActiveDirectoryConnectionIdAsync(
        Func<int, string, Task<IEnumerable<ResolvableActiveDirectoryUser>>> userSpecificationSetGeneratorResolutionMethod,
        int activeDirectoryConnectionId, string activeDirectorySearchText)
    {
        var resolverDependencyContainer = await GenerateResolverDependencyContainerAsync(userSpecificationSetGeneratorResolutionMethod,
            activeDirectoryConnectionId, activeDirectorySearchText);

        return await ApplyActiveDirectoryResolversAsync(resolverDependencyContainer);
    }

    /// <summary>
    /// Looks up LDAP settings matching the domain and returns their id as the connection id. When
    /// the repository returns null, NoServerAvailableException is thrown, so callers never get a
    /// default id.
    /// </summary>
    private async Task<int> GetFirstServerIdFromDomainAsync(string userDomain)
    {
        var filter = new LdapSettingsFilter { Domain = StringFilter.MatchAny(userDomain) };
        var ldapSettings = await _ldapSettingsRepository.Get(filter);

        if (ldapSettings == null)
        {
            throw new Exceptions.NoServerAvailableException();
        }

        return ldapSettings.Id;
    }

    /// <summary>
    /// Returns one entry per configured domain, ordered by domain name, each holding the id of the
    /// server with the lowest SearchOrder. For example, settings (A, order 2, id 5), (A, order 1,
    /// id 7) and (B, order 1, id 3) give [(A, 7), (B, 3)].
    /// </summary>
    private async Task<IEnumerable<ConnectionDomain>> GetConnectionDomainSetAsync()
    {
        var result = await _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
        {
            var repositoryFilter = new LdapSettingsFilter { ReturnAll = true };
            return (await _ldapSettingsRepository.Search(repositoryFilter)).Items
                .GroupBy(m => m.Domain)
                .Select(m => m.OrderBy(d => d.SearchOrder).FirstOrDefault())
                .OrderBy(c => c?.Domain)
                .EmptyEnumerableIfNull()
                .Select(c => new ConnectionDomain(c.Domain, c.Id))
                .ToList();
        }, Globals.TraceEventID.ActiveDirectoryOperations);

        return result;
    }

    /// <summary>
    /// A null or empty set becomes UserSpecificationSet.Empty. Otherwise the result holds only the
    /// first specification, with the original set's errors kept.
    /// </summary>
    private static UserSpecificationSet TruncateUserSpecificationSetToOnlyFirstUserSpecification(UserSpecificationSet userSpecificationSet)
    {
        if (!userSpecificationSet.EmptyEnumerableIfNull().Any())
            return UserSpecificationSet.Empty;

        return new UserSpecificationSet(new List<UserSpecification> { userSpecificationSet.FirstOrDefault() }, errorContainerSet: userSpecificationSet.Errors);
    }

    /// <summary>
    /// Runs the user-id search and the resolver pipeline, then returns the resolved container
    /// itself, not mapped specifications, so callers see raw resolved users and errors.
    /// </summary>
    public async Task<IActiveDirectoryResolutionContainer> GenerateResolvableUserSetForUserIdAsync(int activeDirectoryConnectionId, string userId)
    {
        _tracingInteractor.WriteInformationTraceEvent(
            $"Executing {nameof(GenerateResolvableUserSetForUserIdAsync)} with {nameof(activeDirectoryConnectionId)} = {{0}}, {nameof(userId)} = {{1}}.",
            Globals.TraceEventID.ActiveDirectoryOperations, activeDirectoryConnectionId, userId ?? "<null> UserId.");

        var result = await _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
        {
            var resolverDependencyContainer =
                await GenerateResolverDependencyContainerForActiveDirectoryConnectionIdAsync(GenerateResolvableActiveDirectoryUserSetForUserIdAsync,
                    activeDirectoryConnectionId, userId);

            return resolverDependencyContainer.ActiveDirectoryResolutionContainer;
        }, Globals.TraceEventID.ActiveDirectoryOperations);

        return result;
    }

    /// <summary>
    /// Loads the scheduled import and uses its ADParametersID as the connection id and its
    /// ADGroupOU as the distinguished name. An unknown id throws before any directory access.
    /// </summary>
    public async Task<UserSpecificationSet> GenerateUserSpecificationSetForScheduledImportIdAsync(int scheduledImportId)
    {
        _tracingInteractor.WriteInformationTraceEvent($"Executing {nameof(GenerateUserSpecificationSetForScheduledImportIdAsync)} with {nameof(scheduledImportId)} = {{0}}.",
            Globals.TraceEventID.ActiveDirectoryOperations, scheduledImportId);

        var result = await _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
        {
            var activeDirectoryScheduledImport = await FetchActiveDirectoryScheduledImportForScheduledImportIdAsync(scheduledImportId);
            if (activeDirectoryScheduledImport == null) 
                throw new Exception($"There is no Active Directory Scheduled Import with the Id:  {scheduledImportId}.");

            var usersPropertySet = await GenerateUserSpecificationSetAsync(GenerateResolvableActiveDirectoryUserSetForDistinguishedNameAsync,
                activeDirectoryScheduledImport.ADParametersID, activeDirectoryScheduledImport.ADGroupOU);

            // Only the specification set is returned; the mapped property sets built by the
            // pipeline are discarded here.
            return usersPropertySet.SpecificationSet;
        }, Globals.TraceEventID.ActiveDirectoryOperations);

        return result;
    }

    /// <summary>
    /// Unlike most entry points here, this one returns the mapped location, department,
    /// organization and template sets along with the specifications.
    /// </summary>
    public async Task<UserSpecificationSetAndMappedPropertySets> GenerateUserSpecificationSetForDistinguishedNameAsync(int activeDirectoryConnectionId,
        string distinguishedName)
    {
        _tracingInteractor.WriteInformationTraceEvent(
            $"Executing {nameof(GenerateUserSpecificationSetForDistinguishedNameAsync)} with {nameof(activeDirectoryConnectionId)} = {{0}}, {nameof(distinguishedName)} = {{1}}.",
            Globals.TraceEventID.ActiveDirectoryOperations, activeDirectoryConnectionId, distinguishedName ?? "<null> distinguishedName");

        var result = await _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
        {
            return await GenerateUserSpecificationSetAsync(GenerateResolvableActiveDirectoryUserSetForDistinguishedNameAsync, activeDirectoryConnectionId, distinguishedName);
        }, Globals.TraceEventID.ActiveDirectoryOperations);

        return result;
    }

    /// <summary>
    /// Runs the user-id search on the given connection and returns only the specification set.
    /// </summary>
    public async Task<UserSpecificationSet> GenerateUserSpecificationSetForUserIdAsync(int activeDirectoryConnectionId, string userId)
    {
        _tracingInteractor.WriteInformationTraceEvent(
            $"Executing {nameof(GenerateUserSpecificationSetForUserIdAsync)} with {nameof(activeDirectoryConnectionId)} = {{0}}, {nameof(userId)} = {{1}}.",
            Globals.TraceEventID.ActiveDirectoryOperations, activeDirectoryConnectionId, userId ?? "<null> UserId.");

        var result = await _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
        {
            var userSpecificationSet =
                await GenerateUserSpecificationSetAsync(GenerateResolvableActiveDirectoryUserSetForUserIdAsync, activeDirectoryConnectionId, userId);
            return userSpecificationSet.SpecificationSet;
        }, Globals.TraceEventID.ActiveDirectoryOperations);

        return result;
    }

    /// <summary>
    /// Resolves the connection from the domain name before searching. An unmatched domain surfaces
    /// as NoServerAvailableException from GetFirstServerIdFromDomainAsync.
    /// </summary>
    public async Task<UserSpecificationSet> GenerateUserSpecificationSetForUserIdAsync(string userDomain, string userId)
    {
        _tracingInteractor.WriteInformationTraceEvent(
            $"Executing {nameof(GenerateUserSpecificationSetForUserIdAsync)} with activeDirectoryConnectionId = {{0}}, {nameof(userId)} = {{1}}.",
            Globals.TraceEventID.ActiveDirectoryOperations, userDomain, userId ?? "<null> UserId.");

        var result = await _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
        {
            var userSpecificationSet =
                await GenerateUserSpecificationSetAsync(GenerateResolvableActiveDirectoryUserSetForUserIdAsync, await GetFirstServerIdFromDomainAsync(userDomain), userId);
            return userSpecificationSet.SpecificationSet;
        }, Globals.TraceEventID.ActiveDirectoryOperations);

        return result;
    }

    /// <summary>
    /// Searches each configured domain's preferred server in domain-name order and stops at the
    /// first domain that returns any specification, keeping only its first one. An exception from
    /// any domain ends the whole search.
    /// </summary>
    public async Task<UserSpecificationSet> GenerateUserSpecificationSetForFirstMatchOnEmailAddressAsync(string email)
    {
        _tracingInteractor.WriteTraceEvent($"Executing {nameof(GenerateUserSpecificationSetForFirstMatchOnEmailAddressAsync)} with {nameof(email)} = {email ?? "<null> Email."}.",
            Globals.TraceEventID.ActiveDirectoryOperations, TraceEventType.Verbose);

        var result = await _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
        {
            var connectionDomains = await GetConnectionDomainSetAsync();
            foreach (var connectionDomain in connectionDomains)
            {
                var userSpecificationSet =
                    (await GenerateUserSpecificationSetAsync(GenerateResolvableActiveDirectoryUserSetForEmailAddressAsync,
                        connectionDomain.FirstServerId, email)).SpecificationSet;

                // A domain whose set is empty or null passes on to the next domain; when every
                // domain is empty, the empty set is returned.
                if (userSpecificationSet.EmptyEnumerableIfNull().Any())
                    return TruncateUserSpecificationSetToOnlyFirstUserSpecification(userSpecificationSet);
            }

            return UserSpecificationSet.Empty;
        }, Globals.TraceEventID.ActiveDirectoryOperations);

        return result;
    }

    public async Task<UserSpecificationSet> GenerateUserSpecificationSetForUserLoginAsync(int activeDirectoryConnectionId, string loginName)
    {
        _tracingInteractor.WriteInformationTraceEvent(
            $"Executing {nameof(GenerateUserSpecificationSetForUserLoginAsync)} with {nameof(activeDirectoryConnectionId)} = {{0}}, {nameof(loginName)} = {{1}}.",
            Globals.TraceEventID.ActiveDirectoryOperations, activeDirectoryConnectionId, loginName ?? "<null> loginName.");

        var result = await _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
        {
            var userSpecificationSet = await GenerateUserSpecificationSetAsync(GenerateResolvableActiveDirectoryUserSetForLoginNameAsync,
                activeDirectoryConnectionId, loginName);

            return userSpecificationSet.SpecificationSet;
        }, Globals.TraceEventID.ActiveDirectoryOperations);

        return result;
    }

    /// <summary>
    /// Same first-match email search as the method above, except that NoServerAvailableException
    /// from one domain is traced as an error and the loop goes on to the next domain.
    /// </summary>
    public async Task<UserSpecificationSet> GenerateUserSpecificationSetForFirstMatchOnEmailAddressForIEMAsync(string email)
    {
        _tracingInteractor.WriteTraceEvent($"Executing {nameof(GenerateUserSpecificationSetForFirstMatchOnEmailAddressAsync)} with {nameof(email)} = {email ?? "<null> Email."}.",
            Globals.TraceEventID.ActiveDirectoryOperations, TraceEventType.Verbose);

        var result = await _tracingInteractor.ExecuteFuncWithBeforeAndAfterTraceStepsAsync(async () =>
        {
            var connectionDomains = await GetConnectionDomainSetAsync();

            foreach (var domain in connectionDomains)
            {
                try
                {
                    var userSpecificationSet =
                        (await GenerateUserSpecificationSetAsync(GenerateResolvableActiveDirectoryUserSetForEmailAddressAsync,
                            domain.FirstServerId, email)).SpecificationSet;

                    if (userSpecificationSet.EmptyEnumerableIfNull().Any())
                        return TruncateUserSpecificationSetToOnlyFirstUserSpecification(userSpecificationSet);
                }
                catch (Exceptions.NoServerAvailableException)
                {
                    // Only this exception type is caught; any other failure still ends the search
                    // and propagates to the caller.
                    _tracingInteractor.WriteTraceEvent("The Active Directory server {0} failed to connect.", Globals.TraceEventID.ActiveDirectoryOperations,
                        TraceEventType.Error, domain.Name);
                }
            }

            // Reached when every domain either failed with NoServerAvailableException or returned
            // no specifications.
            return UserSpecificationSet.Empty;
        }, Globals.TraceEventID.ActiveDirectoryOperations);

        return result;
    }
}
