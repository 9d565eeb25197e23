/*
 * Entry point of the incoming message processor. It parses the command-line arguments into a
 * service configuration, registers the application services as singletons and runs the queue
 * processor's single pass over the available messages. The exit code tells the caller whether that
 * pass completed (0) or threw (1). Site settings, including the SQL connection string, come from
 * the XML configuration file named in the arguments. The configuration reader reads them when the
 * connection or the license is first resolved.
 */
using System.Data;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Obverel.Domain.Business.ActiveDirectory.Dispatchers;
using Obverel.Domain.Business.ActiveDirectory.Factories;
using Obverel.Domain.Business.ActiveDirectory.Factories.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Interactors;
using Obverel.Domain.Business.ActiveDirectory.Interfaces;
using Obverel.Domain.Business.ActiveDirectory.Resolvers;
using Obverel.Domain.Business.ActiveDirectory.Resolvers.Interfaces;
using Obverel.Domain.Business.LegacyValidation;
using Obverel.Domain.Business.LegacyValidation.Interfaces;
using Obverel.Domain.Business.Licensing;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.SecureStorage;
using Obverel.Domain.Business.Users.Factories;
using Obverel.Domain.Business.Users.Factories.Interfaces;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.Common.Resolvers.Interfaces;
using Obverel.Domain.Common.Resolvers.User;
using Obverel.Domain.DataAccess;
using Obverel.Domain.DataAccess.Infrastructure.Interactors;
using Obverel.Domain.DataAccess.Infrastructure.Interfaces;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.DataAccess.Repository.IdentityManagement;
using Obverel.Domain.DataAccess.Repository.IdentityManagement.Interfaces;
using Obverel.Domain.DataAccess.Repository.Legacy.Email;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Domain.DataAccess.Repository.SecureStorage;
using Obverel.Domain.DataAccess.Repository.Visibility;
using Obverel.Domain.DataAccess.Repository.Visibility.Interfaces;
using Obverel.Domain.Models.Licensing.Interfaces;
using Obverel.Domain.SecureStorage.Interfaces;
using Obverel.Domain.Transactions;
using Obverel.Services.Email.Common.Interactors;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Obverel.Services.Email.Incoming.Common.Configuration;
using Obverel.Services.Email.Incoming.MessageProcessor.BlockedAttachments;
using Obverel.Services.Email.Incoming.MessageProcessor.CustomScreenMerge;
using Obverel.Services.Email.Incoming.MessageProcessor.EmailNotifications;
using Obverel.Services.Email.Incoming.MessageProcessor.IssueTypeMerge;
using Obverel.Services.Email.Incoming.MessageProcessor.MessageToken;
using Obverel.Services.Email.Incoming.MessageProcessor.QuickPickMerge;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories;
using Obverel.Services.Email.Incoming.MessageProcessor.Repositories.Interfaces;
using Obverel.Services.Email.Incoming.MessageProcessor.Transforms;
using Obverel.Services.Email.Incoming.MessageProcessor.UserMapping;
using DataAccess = Obverel.Domain.DataAccess.Repository.Interfaces;

namespace Obverel.Services.Email.Incoming.MessageProcessor;

/// <summary>
/// The incoming email message processor: turns every queued email of the site into an issue or a note, once.
/// Arguments: [-disableCertificateRevocationCheck] [site configuration file] [attachments folder].
/// </summary>
public static class Program
{
    /// <summary>
    /// Returns 0 after a complete pass and 1 when the pass throws. The exception is logged and not
    /// rethrown, so the process ends normally with that code.
    /// </summary>
    public static async Task<int> Main(string[] args)
    {
        // This runs outside the try below. An exception while parsing the arguments, or while
        // building the container on the next line, leaves Main without the logged message and
        // without exit code 1.
        var serviceConfiguration = ServiceConfiguration.BuildFromArguments(args);
        // The using declaration disposes the provider when Main returns. That also disposes the
        // singletons it created that implement IDisposable, such as the shared SqlConnection.
        using var services = ConfigureServices(serviceConfiguration).BuildServiceProvider();
        // The QueueProcessor category names the log entries, including the failure entry below.
        var logger = services.GetRequiredService<ILogger<QueueProcessor>>();
        try
        {
            // Resolving the queue processor builds its whole singleton graph. An exception from
            // any factory delegate it reaches, such as the one that reads the site configuration
            // for the SqlConnection, is raised here inside the try and logged like a processing
            // failure.
            await services.GetRequiredService<IQueueProcessor>().ProcessAvailableMessages();
            return 0;
        }
        catch (Exception ex)
        {
            // The named placeholders keep the configuration path and the message as separate
            // structured values. The exception is passed too, so its stack trace is logged.
            logger.LogError(ex, "The message processing of the site configured in {configurationFile} failed: {message}",
                serviceConfiguration.PathToConfigurationXML, ex.Message);
            return 1;
        }
    }

    /// <summary>
    /// Only registers services and reads the XML configuration. Nothing else is constructed until
    /// the provider resolves it.
    /// </summary>
    public static IServiceCollection ConfigureServices(ServiceConfiguration serviceConfiguration)
    {
        // The path is made absolute against the current working directory. Because the source is
        // optional, a missing file gives an empty configuration instead of an exception at Build.
        // The file is read once, here.
        var configuration = new ConfigurationBuilder().AddXmlFile(Path.GetFullPath(serviceConfiguration.PathToConfigurationXML), optional: true).Build();
        // Each type registered with AddSingleton is created once, on first resolution, and then
        // shared, so every repository that asks gets the same IDbConnection and
        // ITransactionManager. FileSystemInteractor is registered as itself and forwarded to its
        // interface, so both resolve to one instance. The DataAccess alias keeps same-named
        // interfaces apart, so IParametersRepository and DataAccess.IParametersRepository are
        // separate services. ISecureStorage wraps a SecureData built by ActivatorUtilities;
        // SecureData is not registered itself and gets its constructor parameters from the
        // container. AddAutoMapper scans the generator dispatcher's assembly for profiles.
        return new ServiceCollection()
            .AddLogging(logging => logging.AddSimpleConsole(options => options.SingleLine = true).SetMinimumLevel(LogLevel.Information))
            .AddSingleton(serviceConfiguration)
            .AddSingleton<IConfiguration>(configuration)
            .AddSingleton<IConfigurationReader, ConfigurationReader>()
            .AddSingleton<IDbConnection>(sp => new SqlConnection(sp.GetRequiredService<IConfigurationReader>().GetSiteConfiguration().ConnectionString))
            .AddSingleton<ITransactionManager, TransactionManager>()
            .AddSingleton<FileSystemInteractor>()
            .AddSingleton<IFileSystemInteractor>(sp => sp.GetRequiredService<FileSystemInteractor>())
            .AddSingleton<IApplicationLicense>(sp =>
            {
                // The license takes its connection string through a static setter, so the string
                // is set before the instance is created. It comes from the same site configuration
                // as the IDbConnection, and both steps run only when the license is first
                // resolved.
                ApplicationLicense.SetConnectionString(sp.GetRequiredService<IConfigurationReader>().GetSiteConfiguration().ConnectionString);
                return new ApplicationLicense();
            })
            .AddSingleton<IApplicationLicenseInteractor, ApplicationLicenseInteractor>()
            .AddSingleton<ILicenseComplianceDetailsInteractor, LicenseComplianceDetailsInteractor>()
            .AddSingleton<IAttachmentInspector, AttachmentInspector>()
            .AddSingleton<ICacheInteractor, CacheInteractor>()
            .AddSingleton<DataAccess.IUserRepository, UserRepository>()
            .AddSingleton<IUserAndOrgVisibilityWrapper, UserAndOrgVisibilityWrapper>()
            .AddSingleton<DataAccess.ICachedParametersRepository, CachedParametersRepository>()
            .AddSingleton<DataAccess.IParametersRepository, ParametersRepository>()
            .AddSingleton<DataAccess.IPermissionsRepository, PermissionsRepository>()
            .AddSingleton<DataAccess.IOrganizationMembershipRepository, OrganizationMembershipRepository>()
            .AddSingleton<IUserIdsFactory, UserIdsFactory>()
            .AddSingleton<IParametersRepository, DapperParametersRepository>()
            .AddSingleton<IUserRepository, DapperUserRepository>()
            .AddSingleton<IOutgoingEmailQueueRepository, DapperOutgoingEmailQueueRepository>()
            .AddSingleton<IErrorNotificationProcessor, ErrorNotificationProcessor>()
            .AddSingleton<IQueueRepository, QueueRepository>()
            .AddSingleton<IMailboxRepository, DapperMailboxRepository>()
            .AddSingleton<ILicensingRepository, DapperLicensingRepository>()
            .AddSingleton<IIssueRepository, DapperIssueRepository>()
            .AddSingleton<IIssueEmailDistributionRepository, DapperIssueEmailDistributionRepository>()
            .AddSingleton<IIssueTypeRepository, DapperIssueTypeRepository>()
            .AddSingleton<ILocationRepository, DapperLocationRepository>()
            .AddSingleton<IOrganizationRepository, DapperOrganizationRepository>()
            .AddSingleton<IPriorityRepository, DapperPriorityRepository>()
            .AddSingleton<IQuickPickRepository, DapperQuickPickRepository>()
            .AddSingleton<ISlaRepository, DapperSlaRepository>()
            .AddSingleton<ISubStatusRepository, DapperSubStatusRepository>()
            .AddSingleton<ISurveyRepository, DapperSurveyRepository>()
            .AddSingleton<ITokenDefinitionRepository, DapperTokenDefinitionRepository>()
            .AddSingleton<IUserDefinedFieldRepository, DapperUserDefinedFieldsRepository>()
            .AddSingleton<ICustomScreenRepository, DapperCustomScreenRepository>()
            .AddSingleton<IIemExcludeTextRepository, DapperIemExcludeTextRepository>()
            .AddSingleton<IBlockedAttachmentsRepository, DapperBlockedAttachmentsRepository>()
            .AddSingleton<IAttachmentFilter, AttachmentFilter>()
            .AddSingleton<IRemoveExcludeText, RemoveExcludeText>()
            .AddSingleton<IMessageBodyProcessor, MessageBodyProcessor>()
            .AddSingleton<IReplySeparatorParser, ReplySeparatorParser>()
            .AddSingleton<IEmailSubject, EmailSubject>()
            .AddSingleton<IGetExistingIssue, GetExistingIssue>()
            .AddSingleton<ITokenParser, TokenParser>()
            .AddSingleton<IUdfTokenMapper, UdfTokenMapper>()
            .AddSingleton<ITokenMapper, TokenMapper>()
            .AddSingleton<IMailboxIssueTypeRetriever, MailboxIssueTypeRetriever>()
            .AddSingleton<IIssueTypeMerger, IssueTypeMerger>()
            .AddSingleton<IMailboxQuickPickRetriever, MailboxQuickPickRetriever>()
            .AddSingleton<IQuickPickMerger, QuickPickMerger>()
            .AddSingleton<ICustomScreenMerger, CustomScreenMerger>()
            .AddSingleton<ITracingInteractor, TracingInteractor>()
            .AddSingleton<IUserIdResolver, UserIdResolver>()
            .AddSingleton<ILdapSettingsRepository, LdapSettingsRepository>()
            .AddSingleton<IDomainSetValidatorAsync<ILicenseValidatableUserModel>, LicenseValidatableUserModelSetApplicationLicenseValidator>()
            .AddSingleton<IUserSpecificationSetPropertyValidator, UserSpecificationSetPropertyValidator>()
            .AddAutoMapper(typeof(UserSpecificationSetGeneratorDispatcher))
            .AddSingleton<IActiveDirectoryMappingEntityRepository, ActiveDirectoryMappingEntityRepository>()
            .AddSingleton<IActiveDirectoryUserMappingRepository, ActiveDirectoryUserMappingRepository>()
            .AddSingleton<IActiveDirectoryScheduledImportRepository, ActiveDirectoryScheduledImportRepository>()
            .AddSingleton<DataAccess.ILocationsRepository, LocationsRepository>()
            .AddSingleton<DataAccess.IDepartmentRepository, DepartmentRepository>()
            .AddSingleton<IProtectedDataRepository, ProtectedDataRepository>()
            .AddSingleton<ISecureKeyStorage, SecureKeyStorage>()
            .AddSingleton<ISecureStorage>(sp => new TracingSecureStorage(sp.GetRequiredService<ITracingInteractor>(), ActivatorUtilities.CreateInstance<SecureData>(sp)))
            .AddSingleton<ILdapConnectionInteractor, LdapConnectionInteractor>()
            .AddSingleton<ILdapServerFactory, LdapServerFactory>()
            .AddSingleton<IActiveDirectoryUserSearchInteractorFactory, ActiveDirectoryUserSearchInteractorFactory>()
            .AddSingleton<IActiveDirectoryApplicationMappingInteractor, ActiveDirectoryApplicationMappingInteractor>()
            .AddSingleton<IApplicationFeatureParameterInteractor, ApplicationFeatureParameterInteractor>()
            .AddSingleton<IWrappedUserIdResolver, WrappedUserIdResolver>()
            .AddSingleton<IExistingUserEntityPropertyResolver, ExistingUserEntityPropertyResolver>()
            .AddSingleton<ILocationMappingResolver, LocationMappingResolver>()
            .AddSingleton<IDepartmentMappingResolver, DepartmentMappingResolver>()
            .AddSingleton<IDisplayNameResolver, DisplayNameResolver>()
            .AddSingleton<IUserSpecificationSetGeneratorDispatcher, UserSpecificationSetGeneratorDispatcher>()
            .AddSingleton<IUserSpecificationSetImportDispatcher, UserSpecificationSetImportDispatcher>()
            .AddSingleton<IActiveDirectory, ActiveDirectory>()
            .AddSingleton<IOrganizationMapper, OrganizationMapper>()
            .AddSingleton<IUserCreationNotification, UserCreationNotification>()
            .AddSingleton<IUserImporter, UserImporter>()
            .AddSingleton<IUserMapper, UserMapper>()
            .AddSingleton<ISurveySender, SurveySender>()
            .AddSingleton<IIssueCloser, IssueCloser>()
            .AddSingleton<IGlobalIssueCascade, GlobalIssueCascade>()
            .AddSingleton<IDistributionListInteractor, DistributionListInteractor>()
            .AddSingleton<ISuccessNotificationProcessor, SuccessNotificationProcessor>()
            .AddSingleton<IQueueItemErrorNotifier, QueueItemErrorNotifier>()
            .AddSingleton<INewIssueProcess, NewIssueProcess>()
            .AddSingleton<IExistingIssueProcess, ExistingIssueProcess>()
            .AddSingleton<IMessageProcessor, MessageProcessor>()
            .AddSingleton<IQueueProcessor, QueueProcessor>();
    }
}
