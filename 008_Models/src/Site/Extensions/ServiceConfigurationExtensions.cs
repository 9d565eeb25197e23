/*
 * Registers the API site's services with the Microsoft dependency injection container through
 * chainable extension methods on IServiceCollection that the host calls while it starts. Almost
 * every application service is scoped, so each request scope gets its own instances, including its
 * own SqlConnection. The exceptions are the Quartz scheduler, the cache scope manager and the HTTP
 * context accessor, which are singletons. Some registrations are explicit type pairs. Others come
 * from scanning assemblies: Dapper repositories by their base class, and FluentValidation
 * validators by their assembly. The authentication setup adds an "API Key" scheme, optionally adds
 * a JWT "Bearer" scheme when a configuration flag is set, and installs a fallback policy so that
 * endpoints without their own authorization rules require an authenticated user.
 */
using System.Data;
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using NLog.Extensions.Logging;
using Quartz;
using Quartz.Impl;
using Quartz.Simpl;
using Obverel.ApiV2.Core.Attachments;
using Obverel.ApiV2.Core.Authentication;
using Obverel.ApiV2.Core.Authentication.Interfaces;
using Obverel.ApiV2.Core.Models.Authentication;
using Obverel.ApiV2.Site.Models;
using Obverel.ApiV2.Site.Models.Interfaces;
using Obverel.Domain.Business;
using Obverel.Domain.Business.ActiveDirectory;
using Obverel.Domain.Business.ActiveDirectory.Dispatchers;
using Obverel.Domain.Business.ActiveDirectory.Factories;
using Obverel.Domain.Business.ActiveDirectory.Factories.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Interactors;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Resolvers;
using Obverel.Domain.Business.ActiveDirectory.Resolvers.Interfaces;
using Obverel.Domain.Business.Application;
using Obverel.Domain.Business.Assets.Location;
using Obverel.Domain.Business.Assets.Location.Interfaces;
using Obverel.Domain.Business.Attachments;
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Authentication.Interactors;
using Obverel.Domain.Business.Authentication.Interfaces;
using Obverel.Domain.Business.Authentication.Passwords;
using Obverel.Domain.Business.Authentication.Passwords.Interfaces;
using Obverel.Domain.Business.Authorization;
using Obverel.Domain.Business.Authorization.Interfaces;
using Obverel.Domain.Business.Calendar;
using Obverel.Domain.Business.Calendar.Interfaces;
using Obverel.Domain.Business.Causes;
using Obverel.Domain.Business.Causes.Interfaces;
using Obverel.Domain.Business.Classes;
using Obverel.Domain.Business.Classes.Interfaces;
using Obverel.Domain.Business.ConfigurationItems;
using Obverel.Domain.Business.ConfigurationItems.Interfaces;
using Obverel.Domain.Business.CustomRecordTable;
using Obverel.Domain.Business.CustomRecordTables.Interfaces;
using Obverel.Domain.Business.Departments;
using Obverel.Domain.Business.Departments.Interfaces;
using Obverel.Domain.Business.EntityImports;
using Obverel.Domain.Business.EntityImports.Exporting;
using Obverel.Domain.Business.EntityImports.Exporting.Interfaces;
using Obverel.Domain.Business.EntityImports.Importing;
using Obverel.Domain.Business.EntityImports.Importing.Interfaces;
using Obverel.Domain.Business.FilterValidators;
using Obverel.Domain.Business.FilterValidators.Interfaces;
using Obverel.Domain.Business.Groups;
using Obverel.Domain.Business.Groups.Interfaces;
using Obverel.Domain.Business.IssueForm;
using Obverel.Domain.Business.IssueForm.Interfaces;
using Obverel.Domain.Business.IssueHub;
using Obverel.Domain.Business.IssueHub.Interfaces;
using Obverel.Domain.Business.IssueTemplate.Assets;
using Obverel.Domain.Business.IssueTemplate.Assets.Interfaces;
using Obverel.Domain.Business.IssueTypes;
using Obverel.Domain.Business.IssueTypes.Interfaces;
using Obverel.Domain.Business.Issues;
using Obverel.Domain.Business.Issues.Assets;
using Obverel.Domain.Business.Issues.Assets.Interfaces;
using Obverel.Domain.Business.Issues.Close;
using Obverel.Domain.Business.Issues.Close.Factories;
using Obverel.Domain.Business.Issues.Close.Interfaces;
using Obverel.Domain.Business.Issues.Create;
using Obverel.Domain.Business.Issues.Create.Interfaces;
using Obverel.Domain.Business.Issues.Create.Validators;
using Obverel.Domain.Business.Issues.Create.Wrappers;
using Obverel.Domain.Business.Issues.Create.Wrappers.Interfaces;
using Obverel.Domain.Business.Issues.GlobalIssues;
using Obverel.Domain.Business.Issues.GlobalIssues.Interfaces;
using Obverel.Domain.Business.Issues.History;
using Obverel.Domain.Business.Issues.History.Interfaces;
using Obverel.Domain.Business.Issues.Interfaces;
using Obverel.Domain.Business.Issues.Notifications;
using Obverel.Domain.Business.Issues.Notifications.Interfaces;
using Obverel.Domain.Business.Issues.Search;
using Obverel.Domain.Business.Issues.Search.Validators;
using Obverel.Domain.Business.Issues.ServiceLevels;
using Obverel.Domain.Business.Issues.ServiceLevels.Interfaces;
using Obverel.Domain.Business.Issues.Tasks;
using Obverel.Domain.Business.Issues.Tasks.Interfaces;
using Obverel.Domain.Business.Issues.Update;
using Obverel.Domain.Business.Issues.Update.Interfaces;
using Obverel.Domain.Business.Issues.UserDefined;
using Obverel.Domain.Business.Issues.UserDefined.Interfaces;
using Obverel.Domain.Business.KnowledgeBase;
using Obverel.Domain.Business.KnowledgeBase.Interfaces;
using Obverel.Domain.Business.LegacyValidation;
using Obverel.Domain.Business.LegacyValidation.Interfaces;
using Obverel.Domain.Business.Licensing;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.Locations;
using Obverel.Domain.Business.Locations.Interfaces;
using Obverel.Domain.Business.Notifications;
using Obverel.Domain.Business.Notifications.Interfaces;
using Obverel.Domain.Business.Organizations;
using Obverel.Domain.Business.Organizations.Contracts;
using Obverel.Domain.Business.Organizations.Contracts.Interfaces;
using Obverel.Domain.Business.Organizations.Interfaces;
using Obverel.Domain.Business.Passwords;
using Obverel.Domain.Business.Passwords.Interfaces;
using Obverel.Domain.Business.Priorities;
using Obverel.Domain.Business.Priorities.Interfaces;
using Obverel.Domain.Business.Projects;
using Obverel.Domain.Business.Projects.Interfaces;
using Obverel.Domain.Business.Regions;
using Obverel.Domain.Business.Regions.Interfaces;
using Obverel.Domain.Business.SavedSearch.Assets;
using Obverel.Domain.Business.SavedSearch.Assets.Interfaces;
using Obverel.Domain.Business.ScheduledIssue.Assets;
using Obverel.Domain.Business.ScheduledIssue.Assets.Interfaces;
using Obverel.Domain.Business.SecureStorage;
using Obverel.Domain.Business.SLA;
using Obverel.Domain.Business.SLA.Interfaces;
using Obverel.Domain.Business.Solutions;
using Obverel.Domain.Business.Solutions.Interfaces;
using Obverel.Domain.Business.Substatuses;
using Obverel.Domain.Business.Substatuses.Interfaces;
using Obverel.Domain.Business.Subtypes;
using Obverel.Domain.Business.Subtypes.Interfaces;
using Obverel.Domain.Business.Tasks;
using Obverel.Domain.Business.Tasks.Interfaces;
using Obverel.Domain.Business.Tasks.Orchestrators;
using Obverel.Domain.Business.Tasks.Orchestrators.Interfaces;
using Obverel.Domain.Business.TimeZones;
using Obverel.Domain.Business.TimeZones.Interfaces;
using Obverel.Domain.Business.Translation;
using Obverel.Domain.Business.UserDefinedFields.Issues.Orchestrators;
using Obverel.Domain.Business.UserDefinedFields.Issues.Orchestrators.Interfaces;
using Obverel.Domain.Business.Users;
using Obverel.Domain.Business.Users.Factories;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Business.Visibility;
using Obverel.Domain.Business.Visibility.Interfaces;
using Obverel.Domain.Common.Infrastructure.Caching;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.Common.Resolvers.Interfaces;
using Obverel.Domain.Common.Resolvers.User;
using Obverel.Domain.Common.Translation.Interfaces;
using Obverel.Domain.Common.Wrappers;
using Obverel.Domain.Common.Wrappers.Interfaces;
using Obverel.Domain.DataAccess;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.DataAccess.Repository.IdentityManagement;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.Create;
using Obverel.Domain.DataAccess.Repository.Issues.Create.Interfaces;
using Obverel.Domain.DataAccess.Repository.Issues.UserDefined.List;
using Obverel.Domain.DataAccess.Repository.SecureStorage;
using Obverel.Domain.DataAccess.Repository.SpecialFunctions;
using Obverel.Domain.DataAccess.Repository.SpecialFunctions.interfaces;
using Obverel.Domain.SecureStorage.Interfaces;
using Obverel.Domain.Transactions;

namespace Obverel.ApiV2.Site.Extensions;

/// <summary>
/// Each public method returns the same collection it received, so calls can be chained in any
/// order. The container resolves dependencies only after it is built, so order affects only which
/// registration wins when two target the same service type (the later one). Some factories here
/// rely on registrations made by other methods, for example ISecureStorage needs the
/// ITracingInteractor from AddLoggers. If such a method is skipped, resolution fails at runtime
/// rather than during registration.
/// </summary>
public static class ServiceConfigurationExtensions
{
    /// <summary>
    /// Adds authentication management services to the dependency injection container.
    /// </summary>
    /// <param name="services">The collection of service descriptors to add to.</param>
    /// <returns>The collection of service descriptors with additional services registered.</returns>
    public static IServiceCollection AddAuthenticationManagement(this IServiceCollection services)
    {
        // Each pair maps an interface to its implementation with a scoped lifetime. Within one
        // request scope every consumer shares one instance, and a new scope creates new ones. This
        // group covers Active Directory and LDAP access, classic and AD login, password hashing,
        // claims authorization, licensing, cache and API token handling.
        return services
            .AddScoped<IActiveDirectoryApplicationMappingInteractor, ActiveDirectoryApplicationMappingInteractor>()
            .AddScoped<IActiveDirectoryInteractor, ActiveDirectoryInteractor>()
            .AddScoped<IActiveDirectoryUserSearchInteractorFactory, ActiveDirectoryUserSearchInteractorFactory>()
            .AddScoped<IActiveDirectoryUserSpecificationSetImporter, ActiveDirectoryUserSpecificationSetImporter>()
            .AddScoped<IActiveDirectoryServer, ActiveDirectoryServer>()
            .AddScoped<IAdAuthenticationInteractor, AdAuthenticationInteractor>()
            .AddScoped<IAuthenticationInteractor, AuthenticationInteractor>()
            .AddScoped<IClassicAuthenticationInteractor, ClassicAuthenticationInteractor>()
            .AddScoped<IDepartmentMappingResolver, DepartmentMappingResolver>()
            .AddScoped<IDisplayNameResolver, DisplayNameResolver>()
            .AddScoped<IExistingUserEntityPropertyResolver, ExistingUserEntityPropertyResolver>()
            .AddScoped<ILdapConnectionInteractor, LdapConnectionInteractor>()
            .AddScoped<ILdapServerFactory, LdapServerFactory>()
            .AddScoped<ILocationMappingResolver, LocationMappingResolver>()
            .AddScoped<IPasswordHasherFactory, PasswordHasherFactory>()
            .AddScoped<IPasswordManager, PasswordManager>()
            .AddScoped<IUserSpecificationSetImportDispatcher, UserSpecificationSetImportDispatcher>()
            .AddScoped<IClaimsAuthorizer, ClaimsAuthorizer>()
            .AddScoped<IApplicationLicenseInteractor, ApplicationLicenseInteractor>()
            .AddScoped<ICacheInteractor, CacheInteractor>()
            .AddScoped<IApiTokenHandler, ApiTokenHandler>();
    }

    /// <summary>
    /// Adds authorization services to the dependency injection container.
    /// </summary>
    /// <param name="services">The collection of service descriptors to add to.</param>
    /// <returns>The collection of service descriptors with authorization services registered.</returns>
    public static IServiceCollection AddAuthorizors(this IServiceCollection services)
    {
        // The three authorization interactors are scoped, like the rest. Any of their dependencies
        // must be registered elsewhere in this class for resolution to succeed.
        return services
            .AddScoped<IUserAuthorizationInteractor, UserAuthorizationInteractor>()
            .AddScoped<IAPIAuthenticationInteractor, APIAuthenticationInteractor>()
            .AddScoped<IAPIUserAuthorizationInteractor, APIUserAuthorizationInteractor>();
    }

    /// <summary>
    /// Registers data repositories into the dependency injection container.
    /// </summary>
    /// <param name="services">The collection of service descriptors to add to.</param>
    /// <param name="connectionString">The database connection string.</param>
    /// <returns>The updated collection of service descriptors.</returns>
    public static IServiceCollection AddRepositories(this IServiceCollection services, string connectionString)
    {
        // The IDbConnection factory creates a new, unopened SqlConnection from the captured
        // connection string for each scope. All repositories resolved in the same scope receive
        // that one connection, and the container disposes it when the scope ends because the
        // factory created it. The explicit repository pairs are added first and the assembly scan
        // runs last. If the scan yields a service type that is also registered explicitly above,
        // the scanned implementation is the one a single-service resolution returns.
        return services
            .AddScoped<ILdapSettingsRepository, LdapSettingsRepository>()
            .AddScoped<ICachedParametersRepository, CachedParametersRepository>()
            .AddScoped<IIssueCreateRepositoryWrapper, IssueCreateRepositoryWrapper>()
            .AddScoped<IDbConnection>(_ => new SqlConnection(connectionString))
            .AddScoped<IActiveDirectoryImportMappingRepository, ActiveDirectoryImportMappingRepository>()
            .AddScoped<IActiveDirectoryScheduledImportRepository, ActiveDirectoryScheduledImportRepository>()
            .RegisterDapperRepositories();
    }

    /// <summary>
    /// Registers Dapper-based repositories in the dependency injection container.
    /// Scans the database assembly for repository implementations.
    /// </summary>
    /// <param name="services">The collection of service descriptors to add to.</param>
    /// <returns>The collection of service descriptors with repositories registered.</returns>
    private static IServiceCollection RegisterDapperRepositories(this IServiceCollection services)
    {
        // Scans every type in the assembly that defines DapperRepository. It keeps concrete
        // classes that derive from DapperRepository, skips abstract ones, and skips
        // EntityMultiSelectListRepositoryBase by name. It then pairs each kept class with every
        // interface it implements, including interfaces inherited from base classes. For example,
        // a class SomeRepository : DapperRepository, ISomeRepository becomes one pair
        // (ISomeRepository, SomeRepository), and a second interface on it would give a second
        // pair. If any type in the assembly fails to load, GetTypes throws
        // ReflectionTypeLoadException and registration stops there.
        foreach (var registration in typeof(DapperRepository).Assembly.GetTypes()
                     .Where(static c => c.IsClass &&
                                        typeof(DapperRepository).IsAssignableFrom(c) &&
                                        !c.IsAbstract &&
                                        c != typeof(EntityMultiSelectListRepositoryBase))
                     .SelectMany(static d => d.GetInterfaces()
                         .Select(i => new
                         {
                             Interface = i,
                             Implementation = d
                         })))
        {
            // Uses the non-generic overload because the types are only known at runtime. Each pair
            // gets a separate scoped descriptor, so a class exposed through two interfaces
            // produces two separate instances per scope, one for each interface.
            services.AddScoped(registration.Interface, registration.Implementation);
        }

        // Returns the collection so AddRepositories can end its chain with this call.
        return services;
    }

    /// <summary>
    /// Registers resolver services in the dependency injection container.
    /// </summary>
    /// <param name="services">The collection of service descriptors to add to.</param>
    /// <returns>The collection of service descriptors with resolvers registered.</returns>
    public static IServiceCollection AddResolvers(this IServiceCollection services)
    {
        // WrappedUserIdResolver is registered alongside UserIdResolver as its own service type.
        // Consumers choose one by asking for the matching interface.
        return services
            .AddScoped<IUserIdResolver, UserIdResolver>()
            .AddScoped<IWrappedUserIdResolver, WrappedUserIdResolver>();
    }

    /// <summary>
    /// Registers secure storage services in the dependency injection container.
    /// </summary>
    /// <param name="services">The collection of service descriptors to add to.</param>
    /// <param name="configuration">The application configuration.</param>
    /// <returns>The collection of service descriptors with secure storage services registered.</returns>
    public static IServiceCollection AddSecureStorage(this IServiceCollection services,
        IConfiguration configuration)
    {
        // SecureKeyStorage is built by a factory that captures the IConfiguration passed in here,
        // so it reads that object rather than one resolved from the container. ISecureStorage is
        // assembled by hand: a SecureData built from the scope's ISecureKeyStorage and
        // IProtectedDataRepository, wrapped in a TracingSecureStorage that also takes the scope's
        // ITracingInteractor. SecureData has no registration of its own, so it exists only inside
        // this wrapper. If ITracingInteractor is not registered (see AddLoggers),
        // GetRequiredService throws InvalidOperationException the first time ISecureStorage is
        // resolved.
        return services
            .AddScoped<IProtectedDataRepository, ProtectedDataRepository>()
            .AddScoped<ISecureKeyStorage, SecureKeyStorage>(_ => new SecureKeyStorage(configuration))
            .AddScoped<ISecureStorage, TracingSecureStorage>(resolver => new TracingSecureStorage(resolver.GetRequiredService<Domain.Common.Interactors.ITracingInteractor>(), new SecureData(resolver.GetRequiredService<ISecureKeyStorage>(), resolver.GetRequiredService<IProtectedDataRepository>())));
    }

    /// <summary>
    /// Registers interactor services into the DI container so controllers can resolve them via constructor injection.
    /// </summary>
    public static IServiceCollection AddInteractors(this IServiceCollection services)
    {
        // Most entries are scoped type pairs. AddHttpContextAccessor sits in the middle of the
        // chain, registers IHttpContextAccessor as a singleton and returns the collection so the
        // chain continues. The IScheduler factory is the only other non-scoped entry here.
        // IFeatureFlags maps to ConfigurationFeatureFlags, the same class AddCustomAuthentication
        // constructs directly before the container exists.
        return services
            .AddScoped<IOrganizationInteractor, OrganizationInteractor>()
            .AddScoped<ICreateOrganizationInteractor, CreateOrganizationInteractor>()
            .AddScoped<IUpdateOrganizationInteractor, UpdateOrganizationInteractor>()
            .AddScoped<IDeleteOrganizationInteractor, DeleteOrganizationInteractor>()
            .AddScoped<IOrganizationMembershipsInteractor, OrganizationMembershipsInteractor>()
            .AddScoped<IPatchOrganizationInteractor, PatchOrganizationInteractor>()
            .AddScoped<IGroupInteractor, GroupInteractor>()
            .AddScoped<IDeleteGroupInteractor, DeleteGroupInteractor>()
            .AddScoped<IAddGroupInteractor, AddGroupInteractor>()
            .AddScoped<IGroupMembershipInteractor, GroupMembershipInteractor>()
            .AddScoped<IGroupOrganizationMembershipsInteractor, GroupOrganizationMembershipsInteractor>()
            .AddScoped<IGetGroupOrganizationMembershipsInteractor, GetGroupOrganizationMembershipsInteractor>()
            .AddScoped<IEditGroupInteractor, EditGroupInteractor>()
            .AddScoped<IEntityClaimsAuthorizer, EntityClaimsAuthorizer>()
            .AddScoped<ICachedClaimsAuthorizer, CachedClaimsAuthorizer>()
            .AddScoped<IQuickNoteEntitySpecificClaimsAuthorizer, QuickNoteEntitySpecificClaimsAuthorizer>()
            .AddScoped<IQuickNoteAttachmentEntitySpecificClaimsAuthorizer, QuickNoteAttachmentEntitySpecificClaimsAuthorizer>()
            .AddScoped<IIssueEntitySpecificClaimsAuthorizer, IssueEntitySpecificClaimsAuthorizer>()
            .AddScoped<IIssueAttachmentEntitySpecificClaimsAuthorizer, IssueAttachmentEntitySpecificClaimsAuthorizer>()
            .AddScoped<IIssueAuthorization, IssueAuthorization>()
            .AddScoped<IOrganizationAuthorization, OrganizationAuthorization>()
            .AddScoped<IKnowledgeBaseInteractor, KnowledgeBaseInteractor>()
            .AddScoped<IUserInteractor, UserInteractor>()
            .AddScoped<IProfileChangeNotification, ProfileChangeNotification>()
            .AddScoped<IGetUserOrganizationMembershipsInteractor, GetUserOrganizationMembershipInteractor>()
            .AddScoped<IUserImportNotification, UserImportNotification>()
            .AddScoped<ILabelTranslator, LabelTranslator>()
            .AddScoped<ISpecialFunctionRepository, SpecialFunctionRepository>()
            .AddScoped<ILocationsInteractor, LocationsInteractor>()
            .AddScoped<IDeleteLocationsInteractor, DeleteLocationsInteractor>()
            .AddScoped<IRegionsInteractor, RegionsInteractor>()
            .AddScoped<IDepartmentInteractor, DepartmentInteractor>()
            .AddScoped<IApiResponseBuilder, ApiResponseBuilder>()
            .AddHttpContextAccessor()
            .AddScoped<IIssueHubTabs, IssueHubTabs>()
            .AddScoped<ISettingsInteractor, SettingsInteractor>()
            .AddScoped<IDateInteractor, DateInteractor>()
            .AddScoped<ILicenseComplianceDetailsInteractor, LicenseComplianceDetailsInteractor>()
            .AddScoped<ICachedLicenseComplianceDetailsInteractor, CachedLicenseComplianceDetailsInteractor>()
            .AddScoped<ILicenseComplianceInteractor, LicenseComplianceInteractor>()
            .AddScoped<ICauseInteractor, CauseInteractor>()
            .AddScoped<IClassInteractor, ClassInteractor>()
            .AddScoped<IConfigurationItemInteractor, ConfigurationItemInteractor>()
            .AddScoped<IIssueTypeInteractor, IssueTypeInteractor>()
            .AddScoped<IPriorityInteractor, PriorityInteractor>()
            .AddScoped<ISeverityInteractor, SeverityInteractor>()
            .AddScoped<IServiceLevelInteractor, ServiceLevelInteractor>()
            .AddScoped<ISolutionInteractor, SolutionInteractor>()
            .AddScoped<IServiceLevelAgreementInteractor, ServiceLevelAgreementInteractor>()
            .AddScoped<ISubstatusInteractor, SubstatusInteractor>()
            .AddScoped<IIssueVisibility, IssueVisibility>()
            .AddScoped<ITaskInteractor, TaskInteractor>()
            .AddScoped<IContextUserInteractor, ContextUserInteractor>()
            .AddScoped<IAssetLocationInteractor, AssetLocationInteractor>()
            .AddScoped<IIssueAssetInteractor, IssueAssetInteractor>()
            .AddScoped<ISavedSearchAssetInteractor, SavedSearchAssetInteractor>()
            .AddScoped<IScheduledIssueAssetInteractor, ScheduledIssueAssetInteractor>()
            .AddScoped<IIssueTemplateAssetInteractor, IssueTemplateAssetInteractor>()
            .AddScoped<IProjectInteractor, ProjectInteractor>()
            .AddScoped<ITaskInteractor, TaskInteractor>()
            .AddScoped<IIssueFormFieldFilterInteractor, IssueFormFieldFilterInteractor>()
            .AddScoped<IIssueSearchInteractor, IssueSearchInteractor>()
            .AddScoped<IWorkingHoursInteractor, WorkingHoursInteractor>()
            .AddScoped<IIssueUdfDefinitionsInteractor, IssueUdfDefinitionsInteractor>()
            .AddScoped<ISubtypeInteractor, SubtypeInteractor>()
            .AddScoped<ICustomRecordInteractor, CustomRecordInteractor>()
            .AddScoped<IServiceLevelInteractor, ServiceLevelInteractor>()
            .AddScoped<ITransactionManager, TransactionManager>()
            .AddScoped<IApplicationParameterInteractor, ApplicationParameterInteractor>()
            .AddScoped<IUserIdsFactory, UserIdsFactory>()
            .AddScoped<IIssueAuditHistoryInteractor, IssueAuditHistoryInteractor>()
            .AddScoped<IIssueCreateOrchestrator, IssueCreateOrchestrator>()
            .AddScoped<IIssueFormConfigurationInteractor, IssueFormConfigurationInteractor>()
            .AddScoped<IIssueNoteSaveInteractor, IssueNoteSaveInteractor>()
            .AddScoped<IIssueNotificationInteractor, IssueNotificationInteractor>()
            .AddScoped<IIssueSaveInteractor, IssueSaveInteractor>()
            .AddScoped<IIssueSlaInteractor, IssueSlaInteractor>()
            .AddScoped<IIssueSubstatusRulesInteractor, IssueSubstatusRulesInteractor>()
            .AddScoped<IIssueAssignmentHistoryInteractor, IssueAssignmentHistoryInteractor>()
            .AddScoped<IIssueNextActionHistoryInteractor, IssueNextActionHistoryInteractor>()
            .AddScoped<IIssueSubstatusHistoryInteractor, IssueSubstatusHistoryInteractor>()
            .AddScoped<ISaveIssueHistoryWrapper, SaveIssueHistoryWrapper>()
            .AddScoped<IUserDefinedFieldOrchestrator, UserDefinedFieldOrchestrator>()
            .AddScoped<ICsvExporter, CsvExporter>()
            .AddScoped<IExcelExporter, ExcelExporter>()
            .AddScoped<IFileImporterFactory, FileImporterFactory>()
            .AddScoped<IEntityImportInteractor, EntityImportInteractor>()
            .AddScoped<ICreateUdfIssueDataInteractor, CreateUdfIssueDataInteractor>()
            .AddScoped<ISaveIssueDataWrapper, SaveIssueDataWrapper>()
            .AddScoped<IIssueAssetSaveInteractor, IssueAssetSaveInteractor>()
            .AddScoped<IIssueFormValidationInteractor, IssueFormValidationInteractor>()
            .AddScoped<IIssueTaskCreateInteractor, IssueTaskCreateInteractor>()
            .AddScoped<IAttachmentInteractor, AttachmentInteractor>()
            .AddScoped<IIssueAttachmentInteractor, IssueAttachmentInteractor>()
            .AddScoped<IAttachmentStorage, AttachmentStorage>()
            .AddScoped<IAttachmentIOWrapper, AttachmentIOWrapper>()
            .AddScoped<IFileSystemWrapper, FileSystemWrapper>()
            .AddScoped<IFeatureFlags, ConfigurationFeatureFlags>()
            .AddSingleton<IScheduler>(serviceProvider =>
            {
                // Runs lazily, the first time IScheduler is resolved, and the singleton keeps that
                // result afterwards. GetDefaultScheduler is asynchronous, so
                // GetAwaiter().GetResult() blocks the resolving thread until the scheduler is
                // built. Any failure surfaces as the original exception rather than an
                // AggregateException.
                var scheduler = StdSchedulerFactory.GetDefaultScheduler().GetAwaiter().GetResult();
                // The job factory lets Quartz create job instances through the container instead
                // of calling their constructors directly. The serviceProvider passed in is the one
                // resolving this singleton, which is the root provider. The options are a fresh
                // default QuartzOptions wrapped in OptionsWrapper, so nothing configured through
                // the options system reaches this factory.
                scheduler.JobFactory = new MicrosoftDependencyInjectionJobFactory(serviceProvider,
                    new OptionsWrapper<QuartzOptions>(new QuartzOptions()));
                // The factory only builds the scheduler and sets its job factory. Starting it and
                // scheduling jobs are left to whatever code resolves IScheduler.
                return scheduler;
            })
            .AddScoped<ISubmitIssueNotificationInteractor, SubmitIssueNotificationInteractor>()
            .AddScoped<IListOrganizationContracts, ListOrganizationContracts>()
            .AddScoped<ITaskGroupInteractor, TaskGroupInteractor>()
            .AddScoped<ITaskGroupOrchestrator, TaskGroupOrchestrator>()
            // CreateIssueDeadlineReminderInteractor is not in the source and nothing resolves its interface (see README)
            // .AddScoped<ICreateIssueDeadlineReminderInteractor, CreateIssueDeadlineReminderInteractor>()
            .AddScoped<ITimeZoneInteractor, TimeZoneInteractor>()
            .AddScoped<IDuplicateNoteFactory, DuplicateNoteFactory>()
            .AddScoped<ICloseDuplicateIssuesOrchestrator, CloseDuplicateIssuesOrchestrator>()
            .AddScoped<IAddDuplicateIssueNotesInteractor, AddDuplicateIssueNotesInteractor>()
            .AddScoped<ICloseDuplicateIssuesInteractor, CloseDuplicateIssuesInteractor>()
            .AddScoped<ICachedLabelTranslator, CachedLabelTranslator>()
            .AddScoped<IAuditFactoryInteractor, AuditFactoryInteractor>()
            .AddScoped<IIssueAuditCreateInteractor, IssueAuditCreateInteractor>()
            .AddScoped<IIssueFormInteractor, IssueFormInteractor>()
            .AddScoped<IAttachmentInspector, AttachmentInspector>()
            .AddScoped<IIssueAssignmentRoutingInteractor, IssueAssignmentRoutingInteractor>()
            .AddScoped<IGetIssuesByNumberInteractor, GetIssuesByNumberInteractor>()
            .AddScoped<IUserInfoCaching, UserInfoCaching>()
            .AddScoped<IIssueTasksSearchInteractor, IssueTasksSearchInteractor>()
            .AddScoped<ICreateIssueTaskInteractor, CreateIssueTaskInteractor>()
            .AddScoped<IDeleteIssueTaskInteractor, DeleteIssueTaskInteractor>()
            .AddScoped<IIssuePatchOrchestrator, IssuePatchOrchestrator>()
            .AddScoped<IIssuePatchInteractor, IssuePatchInteractor>()
            .AddScoped<IPatchIssueWrappers, PatchIssueWrappers>()
            .AddScoped<IIssuePatchNotifier, IssuePatchNotifier>()
            .AddScoped<IIssuePatchHistoryHandler, IssuePatchHistoryHandler>()
            .AddScoped<IIssuePatchGlobalCascadeHandler, IssuePatchGlobalCascadeHandler>()
            .AddScoped<IIssuePatchSlaHandler, IssuePatchSlaHandler>()
            .AddScoped<IIssuePatchAuditor, IssuePatchAuditor>()
            .AddScoped<IGlobalIssueCascadeInteractor, GlobalIssueCascadeInteractor>();
    }

    /// <summary>
    /// Adds logging services to the dependency injection container, including NLog provider registration.
    /// </summary>
    /// <param name="services">The service collection to add logging to.</param>
    /// <returns>The updated service collection.</returns>
    public static IServiceCollection AddLoggers(this IServiceCollection services)
    {
        // TracingInteractor is scoped and is also a dependency of the ISecureStorage factory in
        // AddSecureStorage. SetMinimumLevel(Trace) lets every level through the Microsoft logging
        // filter, so NLog's own rules decide what is actually written. AddNLog registers NLog as a
        // logging provider.
        return services
            .AddScoped<Domain.Common.Interactors.ITracingInteractor, Domain.Common.Interactors.TracingInteractor>()
            .AddLogging(loggingBuilder => loggingBuilder.SetMinimumLevel(LogLevel.Trace)
                .AddNLog());
    }

    /// <summary>
    /// Registers FluentValidation validators into the dependency injection container.
    /// </summary>
    /// <param name="services">The service collection to add validators to.</param>
    /// <returns>The updated service collection.</returns>
    public static IServiceCollection AddValidators(this IServiceCollection services)
    {
        // Four validators are registered explicitly: the license set validator, the user
        // specification property validator, the enum filter validator factory, and the IValidator
        // for AdvancedIssueRootFilter. The assembly scan then adds the rest. All of these use a
        // scoped lifetime.
        return services
            .AddScoped<IDomainSetValidatorAsync<Domain.Models.Licensing.Interfaces.ILicenseValidatableUserModel>, LicenseValidatableUserModelSetApplicationLicenseValidator>()
            .AddScoped<IUserSpecificationSetPropertyValidator, UserSpecificationSetPropertyValidator>()
            .AddScoped<IEnumFilterValidatorFactory, EnumFilterValidatorFactory>()
            .AddScoped<IValidator<Domain.Models.Issue.AdvancedIssueRootFilter>, AdvancedIssueRootFilterValidator>()
            .ResolveAllFluentValidators();
    }

    /// <summary>
    /// Registers all FluentValidation validators from the Domain.Business assembly.
    /// </summary>
    /// <param name="services">The service collection to add validators to.</param>
    /// <returns>The updated service collection.</returns>
    private static IServiceCollection ResolveAllFluentValidators(this IServiceCollection services)
    {
        // AddValidatorsFromAssemblyContaining scans the assembly that defines
        // StringFilterValidator. It registers every validator class it finds under its
        // IValidator<T> interface and under its own type, using FluentValidation's default scoped
        // lifetime. StringFilterValidator serves only as a marker that locates the assembly.
        services.AddValidatorsFromAssemblyContaining<StringFilterValidator>();
        // Returns the collection so AddValidators can end its chain with this call.
        return services;
    }

    /// <summary>
    /// Registers custom authentication services in the dependency injection container.
    /// </summary>
    /// <param name="services">The collection of service descriptors to add to.</param>
    /// <returns>The collection of service descriptors with custom authentication registered.</returns>
    public static IServiceCollection AddCustomAuthentication(this IServiceCollection services,
        IConfiguration configuration,
        SessionSigningKey sessionSigningKey)
    {
        // Sets "API Key" as the scheme that authenticates every request by default and the scheme
        // that issues challenges. The same name registers TokenAuthenticationHandler with
        // TokenAuthenticationOptions, and the empty configure delegate leaves those options at
        // their defaults.
        services.AddAuthentication(options =>
        {
            // An explicit DefaultAuthenticateScheme takes precedence over the general
            // DefaultScheme. The later AddAuthentication("Bearer") call sets only DefaultScheme,
            // so the default authentication scheme stays "API Key".
            options.DefaultAuthenticateScheme = "API Key";
            // Challenges, such as a 401 for an anonymous request, go to the API Key handler even
            // when the Bearer scheme is also registered.
            options.DefaultChallengeScheme = "API Key";
        })
            .AddScheme<TokenAuthenticationOptions, TokenAuthenticationHandler>(
                "API Key",
                static _ => { });

        // A ConfigurationFeatureFlags is built directly from the configuration because the
        // container is not built yet, so IFeatureFlags cannot be resolved at this point. The flag
        // is read once, during registration, and changing it later has no effect until restart.
        var featureFlags = new ConfigurationFeatureFlags(configuration);

        // These are the schemes the fallback policy will try. The list starts with only "API Key"
        // and is widened below when the JWT flag is set.
        var authSchemes = new[] { "API Key" };

        // When Flags.UsePassiveJwtMode is set, the JWT bearer scheme is registered and added to
        // the fallback policy. When it is not set, only API key authentication exists.
        if (featureFlags.IsFlagSet(Flags.UsePassiveJwtMode))
        {
            // The AddAuthentication("Bearer") overload sets DefaultScheme to "Bearer", and AddJwt
            // registers the handler under that scheme. Because both the authenticate and challenge
            // defaults are already "API Key", Bearer is attempted only where a policy names it,
            // such as the fallback policy below.
            services.AddAuthentication("Bearer")
                .AddJwt(options =>
                {
                    // The JWT handler uses the key held by the SessionSigningKey passed in by the
                    // caller. The same key object must be the one that signs session tokens
                    // elsewhere, or issued tokens will not validate.
                    options.Key = sessionSigningKey.Key;
                });
            // Replaces the array with a two-element one, so the fallback policy authenticates each
            // request with both schemes. For example, a request with a valid bearer token but no
            // API key is still authenticated.
            authSchemes = [
                "API Key",
                "Bearer"
            ];
        }

        // The fallback policy applies only to endpoints that carry no authorization metadata of
        // their own. An endpoint with [Authorize] uses its own policy, and one with
        // [AllowAnonymous] skips authorization.
        services.AddAuthorization(options =>
        {
            // Naming the schemes makes the policy evaluator authenticate the request with each
            // listed scheme and merge the resulting identities. RequireAuthenticatedUser then
            // passes if any scheme produced an authenticated identity. With the flag off, only a
            // valid API key passes. With it on, either a valid API key or a valid bearer token
            // passes.
            options.FallbackPolicy = new AuthorizationPolicyBuilder(authSchemes)
                .RequireAuthenticatedUser()
                .Build();
        });

        // Returns the same collection. The AddAuthentication and AddAuthorization calls above
        // change it in place, and their return values are not needed.
        return services;
    }

    /// <summary>
    /// Registers the process-scoped caching decorator and its dependencies.
    /// </summary>
    /// <param name="services">The collection of service descriptors to add to.</param>
    /// <returns>The collection of service descriptors with process-scoped caching services registered.</returns>
    public static IServiceCollection AddProcessScopedCaching(this IServiceCollection services)
    {
        // The cache scope manager is a singleton, so one instance is shared by every request
        // scope. CacheManager is registered as its own concrete scoped type so the decorator
        // factory below can resolve the inner cache. Code that asks for CacheManager directly gets
        // that inner instance without the process-scoped layer.
        services
            .AddSingleton<ICacheScopeManager, CacheScopeManager>()
            .AddScoped<CacheManager>()
            .AddScoped<ICacheManager>(sp =>
            {
                // Resolves the scope's own CacheManager. The factory runs once per scope, so the
                // decorator and its inner cache are paired one-to-one within a request.
                var base_ = sp.GetRequiredService<CacheManager>();
                // The same singleton scope manager is passed into every scope's decorator. This is
                // the state the decorators share across requests.
                var scopeManager = sp.GetRequiredService<ICacheScopeManager>();
                // Consumers of ICacheManager receive ProcessScopedCacheManager wrapping the scoped
                // CacheManager and the shared scope manager. That makes the decorator the only
                // path to ICacheManager.
                return new ProcessScopedCacheManager(base_, scopeManager);
            });
        // Returns the same collection. The chained calls above add their descriptors to it in
        // place.
        return services;
    }
}
