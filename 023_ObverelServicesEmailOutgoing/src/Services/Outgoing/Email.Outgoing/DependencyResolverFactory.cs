/*
 * Sets up dependency injection for the outgoing email service in two layers. AddOemServices fills
 * the host container with long-lived singletons: options bound from "oem", the process and
 * configuration interactors, the outgoing service, a site resolver factory, and the tracing and
 * protocol-logging types. GenerateSiteSpecificDependencyResolver then builds a separate provider
 * for one Site. It reads that site's connection string either from a JSON file or through
 * SiteConfigurationFileInteractor, and registers repositories, secure storage, SMTP and Graph
 * interactors and caches against that connection. The site provider reaches back into the host
 * container (oldContainer) for loggers, the tracing interactor, the protocol logger and the
 * permission and visibility repositories that UserRepository needs. The host container must
 * therefore be built and able to supply those before any site service that uses them is resolved.
 */
using Obverel.Domain.Business.Attachments.Interfaces;
using Obverel.Domain.Business.Licensing;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.OAuth;
using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.Business.OutgoingEmail.Interfaces;
using Obverel.Domain.Business.SecureStorage;
using Obverel.Domain.Business.Users;
using Obverel.Domain.Business.Users.Interfaces;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.Common.Wrappers;
using Obverel.Domain.Common.Wrappers.Interfaces;
using Obverel.Domain.DataAccess;
using Obverel.Domain.DataAccess.Repository;
using Obverel.Domain.DataAccess.Repository.Attachments;
using Obverel.Domain.DataAccess.Repository.Attachments.Interfaces;
using Obverel.Domain.DataAccess.Repository.Attachments.Issues;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.DataAccess.Repository.Microsoft;
using Obverel.Domain.DataAccess.Repository.Microsoft.Interfaces;
using Obverel.Domain.DataAccess.Repository.OAuth;
using Obverel.Domain.DataAccess.Repository.OAuth.Interfaces;
using Obverel.Domain.DataAccess.Repository.OutgoingEmail;
using Obverel.Domain.DataAccess.Repository.SecureStorage;
using Obverel.Domain.DataAccess.Repository.Visibility.Interfaces;
using Obverel.Domain.SecureStorage.Interfaces;
using Obverel.Services.Email.Common.Configuration;
using Obverel.Services.Email.Common.Infrastructure.Factories;
using Obverel.Services.Email.Common.Infrastructure.Factories.Interfaces;
using Obverel.Services.Email.Common.Interactors;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Obverel.Services.Email.Common.Interactors.O365;
using Obverel.Services.Email.Common.Interfaces;
using Obverel.Services.Email.Outgoing.Business.Infrastructure;
using Obverel.Services.Email.Outgoing.Business.Infrastructure.Factories;
using Obverel.Services.Email.Outgoing.Business.Infrastructure.Interfaces;
using Obverel.Services.Email.Outgoing.Business.Infrastructure.Loggers;
using Obverel.Services.Email.Outgoing.Business.Interactors;
using Obverel.Services.Email.Outgoing.Business.Interfaces;
using Obverel.Services.Email.Outgoing.Service;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MailKit;
using Microsoft.Data.SqlClient;
using System.Data;
using System.Runtime.Caching;
using System.Collections.Specialized;
using LegacyEmail = Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using LegacyEmailRepositories = Obverel.Domain.DataAccess.Repository.Legacy.Email;
using IssueAttachmentRepository = Obverel.Domain.DataAccess.Repository.Attachments.Issues.IssueAttachmentRepository;

namespace Obverel.Services.Email.Outgoing.DependencyInjection
{
    /// <summary>
    /// A stateless extension class. Each call to GenerateSiteSpecificDependencyResolver creates an
    /// independent provider, so sites share nothing through this class except what they pull from
    /// the host container.
    /// </summary>
    public static class DependencyResolverFactory
    {

        /// <summary>
        /// Tracing is a host-wide singleton that every site provider later reuses. The protocol
        /// logger is also a singleton, but its factory may produce null.
        /// </summary>
        private static IServiceCollection RegisterLoggingTypes(this IServiceCollection serviceCollection) =>
                   serviceCollection.AddSingleton<ITracingInteractor, TracingInteractor>()
                   .AddSingleton<IProtocolLogger>(x =>
                   {
                       // This runs on the first resolve of IProtocolLogger. Because the
                       // registration is a singleton, the enabled/disabled decision is made once
                       // per host container, and later configuration changes are not picked up.
                       var config = x.GetRequiredService<IOptions<OemServiceConfiguration>>();
                       // With logging disabled the factory returns null. A GetRequiredService call
                       // for IProtocolLogger would then throw, which is why the site provider
                       // fetches it with GetService.
                       if (!config.Value.IsSmtpProtocolLoggingEnabled)
                           return null;
                       return new NLogProtocolLogger(x.GetRequiredService<ILogger<NLogProtocolLogger>>());
                   });

        private static IServiceCollection RegisterOptions(this IServiceCollection collection)
        {
            // Binds the "oem" configuration section to OemServiceConfiguration. ValidateOnStart
            // asks the host to run options validation at startup instead of deferring it until the
            // first access of Value.
            collection.AddOptions<OemServiceConfiguration>()
                .BindConfiguration("oem")
                .ValidateOnStart();
            // Returns the same collection so the caller can keep chaining registrations.
            return collection;
        }

        /// <summary>
        /// The host-level entry point. Every registration here uses a factory or a type mapping
        /// resolved lazily, so the chain order does not decide which dependency exists first. The
        /// options, for example, are registered first but are only read when a singleton is built.
        /// </summary>
        public static IServiceCollection AddOemServices(this IServiceCollection collection)
        {
            // EmailServiceConfigurationInteractor and ObverelEmailOutgoingService receive copies
            // of values taken from the bound options at construction time: the configuration file
            // path, the version and the whole configuration object. Changes made to the options
            // after that point are not seen by these singletons.
            return collection.RegisterOptions()
                    .AddSingleton<IOemProcessInteractor, OemProcessInteractor>()
                    .AddSingleton<IEmailServiceConfigurationInteractor>(x => new EmailServiceConfigurationInteractor(x.GetRequiredService<IOptions<OemServiceConfiguration>>().Value.PathToConfigurationFile, x.GetRequiredService<ILogger<EmailServiceConfigurationInteractor>>(),x.GetRequiredService<IOptions<OemServiceConfiguration>>().Value.Version))
                    .AddSingleton(x => new ObverelEmailOutgoingService(x.GetRequiredService<IOptions<OemServiceConfiguration>>().Value,
                                                                                x.GetRequiredService<IEmailServiceConfigurationInteractor>(),
                                                                                x.GetRequiredService<ILogger<ObverelEmailOutgoingService>>(),
                                                                                x.GetRequiredService<IOemProcessInteractor>()))
                    .AddSingleton<ISiteSpecificResolverFactory, SiteSpecificResolverFactory>()
                    .RegisterLoggingTypes();
        }

        /// <summary>
        /// Builds a self-contained provider for one site. Services registered as scoped resolve
        /// once per scope created from the returned provider, or once for the provider's lifetime
        /// if resolved from its root. Singletons, including the database connection, live as long
        /// as the returned provider.
        /// </summary>
        public static IServiceProvider GenerateSiteSpecificDependencyResolver(Site siteToProcess, IServiceProvider oldContainer)
        {
            // A fresh collection, so nothing registered in the host container is visible here
            // unless it is re-registered below or fetched explicitly from oldContainer.
            var services = new ServiceCollection();

            // The file extension alone selects the configuration format, compared
            // case-insensitively. "site.JSON" takes this branch. Any other path, such as one
            // ending in ".config", goes to the legacy reader in the else branch.
            if (siteToProcess.ConfigurationFilePath.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                // AddJsonFile is called without the optional flag, so a missing file makes Build
                // throw before any service is registered.
                var config = new ConfigurationBuilder()
                                .AddJsonFile(siteToProcess.ConfigurationFilePath)
                                .Build();
                // GetConnectionString looks up the named entry under the "ConnectionStrings"
                // section of that JSON file.
                var connectionString = config.GetConnectionString(siteToProcess.ConnectionStringName);

                // A single IDbConnection instance is shared by every repository in this site
                // provider, across all scopes. Secure storage is built per scope: SecureData
                // combines a key store read from the same JSON configuration with the scoped
                // protected-data repository, and the result is wrapped by the host's tracing
                // interactor.
                services.AddSingleton<IDbConnection>(_ => new SqlConnection(connectionString))
                        .AddScoped<IApplicationLicense>(_ => new ApplicationLicense(string.Empty, connectionString))
                        .AddScoped<ISecureStorage>(sp =>
                            new TracingSecureStorage(oldContainer.GetRequiredService<ITracingInteractor>(),
                                new SecureData(new SecureKeyStorage(config),
                                sp.GetRequiredService<IProtectedDataRepository>())));
            }
            else
            {
                // For non-JSON files, the site's configuration is read through this interactor. It
                // takes its logger from the host container because the site provider does not
                // exist yet.
                var siteSpecificConfigurationInteractor = new SiteConfigurationFileInteractor(siteToProcess, oldContainer.GetRequiredService<ILogger<SiteConfigurationFileInteractor>>());

                // The connection string name comes from the Site, matching the JSON branch, so
                // both branches end with the same connectionString value feeding identical
                // IDbConnection and IApplicationLicense registrations.
                var connectionString = siteSpecificConfigurationInteractor.ReadConnectionStringFromSiteConfiguration(siteToProcess.ConnectionStringName);

                // This is the same as the JSON branch except for the key source.
                // LegacySecureKeyStorage reads the key from the site's configuration file, using
                // the element name held on the Site.
                services.AddSingleton<IDbConnection>(_ => new SqlConnection(connectionString))
                       .AddScoped<IApplicationLicense>(_ => new ApplicationLicense(string.Empty, connectionString))
                       .AddScoped<ISecureStorage>(sp =>
                           new TracingSecureStorage(oldContainer.GetRequiredService<ITracingInteractor>(),
                               new SecureData(new LegacySecureKeyStorage(siteToProcess.ConfigurationFilePath,
                                                                            siteToProcess.SecureKeyConfigurationElementKeyName),
                                       sp.GetRequiredService<IProtectedDataRepository>())));
            }


            // These registrations are shared by both branches. Because every factory runs lazily,
            // a service may be listed before its dependencies. IGraphApiFactory, for instance,
            // needs IGraphServiceClientFactory, which is registered further down. Loggers are
            // mostly taken from oldContainer, while data dependencies come from sp, so they bind
            // to this site's connection. ISemaphoreSlimWrapper is created with a count of 1 per
            // scope. This lets one holder at a time through inside a scope but does not coordinate
            // separate scopes. ISmtpInteractor and ISmtpInteractorFactory are registered side by
            // side, and both draw on the same scoped secure storage and outgoing data operations.
            return services.AddScoped<IProtectedDataRepository>(sp =>
                                                    new ProtectedDataRepository(sp.GetRequiredService<IDbConnection>(), oldContainer.GetRequiredService<ILogger<ProtectedDataRepository>>()))
                            .AddScoped<IAttachmentIOWrapper>(_ => new EmailAttachmentIOWrapper(siteToProcess.WebRootPath))
                            .AddScoped<ISecureKeyStorage, SecureKeyStorage>()
                            .AddScoped<ISecurePasswordStorage, SecureDataWrapper>()
                            .AddScoped<IAttachmentsInteractor, AttachmentsInteractor>()
                            .AddScoped<IOutgoingDataOperations>(x => new OutgoingDataOperations(x.GetRequiredService<IOutgoingEmailRepository>(),
                                                                                                x.GetRequiredService<IOAuthProviderRepository>(),
                                                                                                siteToProcess,
                                                                                                oldContainer.GetRequiredService<ILogger<OutgoingDataOperations>>(),
                                                                                                x.GetRequiredService<ISecureStorage>(),
                                                                                                x.GetRequiredService<IAttachmentsInteractor>(),
                                                                                                x.GetRequiredService<IIssueAttachmentRepository>(),
                                                                                                x.GetRequiredService<IParametersRepository>()))
                            .AddScoped<ISmtpInteractor>(x => new MailKitInteractor(oldContainer.GetRequiredService<ILogger<MailKitInteractor>>(), x.GetRequiredService<ISecureStorage>(), x.GetRequiredService<IOutgoingDataOperations>(), x.GetRequiredService<IOAuthProviderFactory>(), x.GetRequiredService<ISmtpClientFactory>(), siteToProcess))
                            .AddScoped<IGraphApiFactory, GraphApiFactory>(sp => new GraphApiFactory(oldContainer.GetRequiredService<ILogger<GraphApiInteractor>>(),
                                                                                                          sp.GetRequiredService<IGraphServiceClientFactory>()))
                            .AddScoped<ISmtpInteractorFactory, SmtpInteractorFactory>(sp => new SmtpInteractorFactory(oldContainer.GetRequiredService<ILogger<ISmtpInteractor>>(),
                                                                                                                        sp.GetRequiredService<IGraphApiFactory>(),
                                                                                                                        sp.GetRequiredService<ISecureStorage>(),
                                                                                                                      sp.GetRequiredService<IOutgoingDataOperations>(),
                                                                                                                      sp.GetRequiredService<IOAuthProviderFactory>(),
                                                                                                                      sp.GetRequiredService<ISmtpClientFactory>(),
                                                                                                                      sp.GetRequiredService<ISemaphoreSlimWrapper>(),
                                                                                                                        siteToProcess))
                            .AddScoped<IGraphServiceClientFactory>(sp => new GraphServiceClientFactory(oldContainer.GetRequiredService<ILogger<GraphServiceClientFactory>>(),
                                                                                                             sp.GetRequiredService<ISecurePasswordStorage>(),
                                                                                                             sp.GetRequiredService<IMicrosoftApplicationRepository>()))
                            .AddScoped<ISemaphoreSlimWrapper>(_ => new SemaphoreSlimWrapper(1))
                            .AddScoped<IMailboxErrorNotifier>(sp => new MailboxErrorNotifier(oldContainer.GetRequiredService<ILogger<MailboxErrorNotifier>>(), sp.GetRequiredService<IErrorNotificationProcessor>()))
                            .AddScoped<IErrorNotificationProcessor>(sp => new ErrorNotificationProcessor(sp.GetRequiredService<LegacyEmail.IParametersRepository>(),
                                                                                                       sp.GetRequiredService<LegacyEmail.IUserRepository>(),
                                                                                                       sp.GetRequiredService<LegacyEmail.IOutgoingEmailQueueRepository>(),
                                                                                                       sp.GetRequiredService<ILogger<ErrorNotificationProcessor>>()))
                            .AddScoped<LegacyEmail.IParametersRepository, LegacyEmailRepositories.DapperParametersRepository>()
                            .AddScoped<LegacyEmail.IUserRepository, LegacyEmailRepositories.DapperUserRepository>()
                            .AddScoped<LegacyEmail.IOutgoingEmailQueueRepository, LegacyEmailRepositories.DapperOutgoingEmailQueueRepository>()
                            .AddScoped<IOutgoingEmailRepository>(sp => new OutgoingEmailRepository(sp.GetRequiredService<IDbConnection>(),
                                                                                                    oldContainer.GetRequiredService<ILogger<OutgoingEmailRepository>>()))
                            .AddScoped<IOAuthProviderRepository>(sp => new OAuthProviderRepository(sp.GetRequiredService<IDbConnection>(),
                                                                                      oldContainer.GetRequiredService<ILogger<OAuthProviderRepository>>()))
                            .AddScoped<IMicrosoftApplicationRepository>(sp => new MicrosoftApplicationRepository(sp.GetRequiredService<IDbConnection>(),
                                                                                                                 oldContainer.GetRequiredService<ILogger<MicrosoftApplicationRepository>>(),
                                                                                                                 sp.GetRequiredService<IDateInteractor>()))
                            .AddScoped<IEmailAttachmentRepository>(sp => new EmailAttachmentRepository(sp.GetRequiredService<IDbConnection>(),
                                                                                        oldContainer.GetRequiredService<ILogger<EmailAttachmentRepository>>()))
                            .AddScoped<IParametersRepository>(sp => new ParametersRepository(sp.GetRequiredService<IDbConnection>(),
                                                                                       oldContainer.GetRequiredService<ILogger<ParametersRepository>>()))
                            .AddScoped<IIssueAttachmentRepository>(sp => new IssueAttachmentRepository(sp.GetRequiredService<IDbConnection>(),
                                                                                                    oldContainer.GetRequiredService<ILogger<IssueAttachmentRepository>>()))
                            .AddScoped<ICachedParametersRepository, CachedParametersRepository>()
                            .AddScoped<ICacheInteractor, CacheInteractor>(provider =>
                            {
                                // Each scope gets a new MemoryCache named after the site, so
                                // cached entries are not shared between scopes or sites. The
                                // closing registrations reuse the host's ILoggerFactory and map
                                // the open generic ILogger<> to Logger<>, so types built by
                                // constructor injection here can still request typed loggers. The
                                // Site itself is registered as a singleton for the same purpose.
                                return new CacheInteractor(new MemoryCache(siteToProcess.Name, new NameValueCollection()));
                            })
                            .AddScoped<IUserAndGroupTypesRepository, UserAndGroupTypesRepository>(sp => new UserAndGroupTypesRepository(sp.GetRequiredService<IDbConnection>(),
                                                                                oldContainer.GetRequiredService<ILogger<UserAndGroupTypesRepository>>()))
                            .AddScoped<ILicenseComplianceDetailsInteractor, LicenseComplianceDetailsInteractor>()
                            .AddScoped<IProtocolLogger>(_ => oldContainer.GetService<IProtocolLogger>())
                            .AddScoped<ITracingInteractor>(_ => oldContainer.GetRequiredService<ITracingInteractor>())
                            .AddScoped<IFileSystemWrapper, FileSystemWrapper>()
                            .AddScoped<IDateInteractor, DateInteractor>()
                            .AddScoped<IOAuthProviderFactory, OAuthProviderFactory>()
                            .AddScoped<ISmtpClientFactory, SmtpClientFactory>()
                            .AddScoped<IOAuthFlow, OAuthFlow>()
                            .AddScoped<IApplicationParameterInteractor, ApplicationParameterInteractor>()
                            .AddScoped<IUserRepository>(sp => new UserRepository(sp.GetRequiredService<IDbConnection>(), sp.GetRequiredService<ICachedParametersRepository>(),
                                                                                 oldContainer.GetRequiredService<ILogger<UserRepository>>(),
                                                                                 oldContainer.GetRequiredService<IPermissionsRepository>(),
                                                                                 oldContainer.GetRequiredService<IOrganizationMembershipRepository>(),
                                                                                 oldContainer.GetRequiredService<IUserAndOrgVisibilityWrapper>(),
                                                                                 sp.GetRequiredService<ICacheInteractor>()))
                            .AddScoped<IUserInfoCaching, UserInfoCaching>()
                            .AddScoped<ISiteSpecificProcessInteractor, SiteSpecificProcessInteractor>()
                            .AddSingleton(oldContainer.GetRequiredService<ILoggerFactory>())
                            .AddSingleton(typeof(ILogger<>), typeof(Logger<>))
                            .AddSingleton(siteToProcess)
                            .BuildServiceProvider();
        }
    }
}
