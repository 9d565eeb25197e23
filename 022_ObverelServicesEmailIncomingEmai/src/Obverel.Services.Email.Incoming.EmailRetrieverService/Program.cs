/*
 * Entry point of the incoming email retriever. It parses the arguments, builds the service
 * container and runs the site processor over all mailboxes in one pass. It returns 0 when that
 * pass completes and 1 when it throws. Mailbox processors are not registered here; the email
 * processor factory builds them per mailbox from the container. The container supplies the
 * repositories and the OAuth, Microsoft Graph, secure storage, licensing and MimeKit conversion
 * services registered here.
 */
using System;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using MailKit.Net.Pop3;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Obverel.Domain.Business.Licensing;
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.Business.OAuth;
using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.Business.SecureStorage;
using Obverel.Domain.Common.Interactors;
using Obverel.Domain.DataAccess.Repository.Legacy.Email;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Domain.DataAccess.Repository.Microsoft;
using Obverel.Domain.DataAccess.Repository.Microsoft.Interfaces;
using Obverel.Domain.DataAccess.Repository.OAuth;
using Obverel.Domain.DataAccess.Repository.OAuth.Interfaces;
using Obverel.Domain.DataAccess.Repository.SecureStorage;
using Obverel.Domain.SecureStorage.Interfaces;
using Obverel.Domain.Transactions;
using Obverel.Services.Email.Common.Infrastructure.Factories;
using Obverel.Services.Email.Common.Infrastructure.Factories.Interfaces;
using Obverel.Services.Email.Common.Interactors;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.Common.Configuration;
using Obverel.Services.Email.Incoming.EmailRetriever;
using Obverel.Services.Email.Incoming.EmailRetriever.BlockedKeyword;
using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers;
using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.O365;
using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.O365.Interfaces;

namespace Obverel.Services.Email.Incoming.EmailRetrieverService;

/// <summary>
/// The incoming email retriever: reads every mailbox of the site once and queues its emails for the message processor.
/// Arguments: [-disableCertificateRevocationCheck] [site configuration file] [attachments folder].
/// </summary>
public static class Program
{
    /// <summary>
    /// The exception is logged and turned into exit code 1 instead of being rethrown.
    /// </summary>
    public static async Task<int> Main(string[] args)
    {
        // Argument parsing and container building stay outside the try, so their exceptions bypass
        // the logged failure and exit code 1.
        var serviceConfiguration = ServiceConfiguration.BuildFromArguments(args);
        using var services = ConfigureServices(serviceConfiguration).BuildServiceProvider();
        // Log entries, including the failure entry, use the SiteProcessor category.
        var logger = services.GetRequiredService<ILogger<SiteProcessor>>();
        try
        {
            // SiteProcessor is registered as its concrete class, so it is resolved by class.
            // Because it is resolved inside the try, failures while constructing it are logged
            // too.
            await services.GetRequiredService<SiteProcessor>().ProcessAllMailboxes();
            return 0;
        }
        catch (Exception ex)
        {
            // The exception goes first, so its stack trace is kept alongside the structured
            // configuration path and message.
            logger.LogError(ex, "The email retrieval of the site configured in {configurationFile} failed: {message}",
                serviceConfiguration.PathToConfigurationXML, ex.Message);
            return 1;
        }
    }

    /// <summary>
    /// Registers services only. Nothing but the XML file is read until the provider resolves
    /// something.
    /// </summary>
    public static IServiceCollection ConfigureServices(ServiceConfiguration serviceConfiguration)
    {
        // Relative paths resolve against the current directory. Because the source is optional, a
        // missing file gives an empty configuration.
        var configuration = new ConfigurationBuilder().AddXmlFile(Path.GetFullPath(serviceConfiguration.PathToConfigurationXML), optional: true).Build();
        // IPop3Client is the one transient registration in this list, so every component that asks
        // for one, across mailboxes, gets its own new Pop3Client. The IDbConnection is one shared
        // connection, created from the site configuration on first use. ISecureStorage and
        // ISecurePasswordStorage are separate singletons, backed by SecureData and
        // SecureDataWrapper. IApplicationLicense is built by a factory that reads the connection
        // string from the site configuration when the license is first resolved.
        return new ServiceCollection()
            .AddLogging(logging => logging.AddSimpleConsole(options => options.SingleLine = true).SetMinimumLevel(LogLevel.Information))
            .AddSingleton(serviceConfiguration)
            .AddSingleton<IConfiguration>(configuration)
            .AddSingleton<IConfigurationReader, ConfigurationReader>()
            .AddSingleton<IDbConnection>(sp => new SqlConnection(sp.GetRequiredService<IConfigurationReader>().GetSiteConfiguration().ConnectionString))
            .AddSingleton<ITransactionManager, TransactionManager>()
            .AddSingleton<IFileSystemInteractor, FileSystemInteractor>()
            .AddSingleton<IQueueRepository, QueueRepository>()
            .AddSingleton<IMailboxConnectionSettingsRepository, DapperMailboxConnectionSettingsRepository>()
            .AddSingleton<IBlockedKeywordsRepository, DapperBlockedKeywordsRepository>()
            .AddSingleton<IBlockedKeywordChecker, BlockedKeywordChecker>()
            .AddSingleton<IParametersRepository, DapperParametersRepository>()
            .AddSingleton<IUserRepository, DapperUserRepository>()
            .AddSingleton<IOutgoingEmailQueueRepository, DapperOutgoingEmailQueueRepository>()
            .AddSingleton<IErrorNotificationProcessor, ErrorNotificationProcessor>()
            .AddSingleton<IMailboxErrorNotifier, MailboxErrorNotifier>()
            .AddSingleton<IProtectedDataRepository, DapperProtectedDataRepository>()
            .AddSingleton<ISecureKeyStorage, SecureKeyStorage>()
            .AddSingleton<ISecureStorage, SecureData>()
            .AddSingleton<ISecurePasswordStorage, SecureDataWrapper>()
            .AddSingleton<IOAuthFlow, OAuthFlow>()
            .AddSingleton<IOAuthProviderFactory, OAuthProviderFactory>()
            .AddSingleton<IOAuthProviderRepository, OAuthProviderRepository>()
            .AddSingleton<IDateInteractor, DateInteractor>()
            .AddSingleton<IMicrosoftApplicationRepository, MicrosoftApplicationRepository>()
            .AddSingleton<IGraphServiceClientFactory, GraphServiceClientFactory>()
            .AddSingleton<IGraphApiFactory, GraphApiFactory>()
            .AddSingleton<IApplicationLicense>(sp => new ApplicationLicense(string.Empty, sp.GetRequiredService<IConfigurationReader>().GetSiteConfiguration().ConnectionString))
            .AddSingleton<ILicenseComplianceDetailsInteractor, LicenseComplianceDetailsInteractor>()
            .AddTransient<IPop3Client>(_ => new Pop3Client())
            .AddSingleton<ISSLCertificateValidator, SSLCertificateValidator>()
            .AddSingleton<IMimeMessageAttachmentResolver, MimeMessageAttachmentResolver>()
            .AddSingleton<IMimeMessageResolver, MimeMessageResolver>()
            .AddSingleton<IO365MessageResolver, O365MessageResolver>()
            .AddSingleton<IEmailProcessorFactory, EmailProcessorFactory>()
            .AddSingleton<SiteProcessor>();
    }
}
