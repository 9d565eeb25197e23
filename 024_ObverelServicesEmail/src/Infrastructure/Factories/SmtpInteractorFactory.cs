using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.Business.OutgoingEmail.Interfaces;
using Obverel.Domain.Common.Wrappers.Interfaces;
using Obverel.Domain.SecureStorage.Interfaces;
using Obverel.Services.Email.Common.Configuration;
using Obverel.Services.Email.Common.Infrastructure.Factories.Interfaces;
using Obverel.Services.Email.Outgoing.Business.Infrastructure.Interfaces;
using Obverel.Services.Email.Outgoing.Business.Interactors;
using Obverel.Services.Email.Outgoing.Business.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Outgoing.Business.Infrastructure.Factories
{
    /// <summary>
    /// This factory acts as a quasi-IOC container, providing instances of mail processing
    /// classes
    /// </summary>
    public class SmtpInteractorFactory : ISmtpInteractorFactory
    {
        private readonly ILogger<ISmtpInteractor> _logger;
        private readonly IGraphApiFactory _graphApiFactory;
        private readonly ISecureStorage _secureStorage;
        private readonly IOutgoingDataOperations _outgoingDataOperations;
        private readonly IOAuthProviderFactory _oAuthProviderFactory;
        private readonly ISmtpClientFactory _smtpClientFactory;
        private readonly ISemaphoreSlimWrapper _semaphoreSlimWrapper;
        /// <summary>
        /// Every dependency, including the site, is fixed at construction and handed unchanged to
        /// each interactor this factory creates.
        /// </summary>
        private readonly Site _siteToProcess;

        /// <summary>
        /// Creates a new instance of <see cref="SmtpInteractorFactory"/>
        /// </summary>
        /// <param name="logger">
        /// The <see cref="ILogger{TCategoryName}"/> instance
        /// </param>
        /// <param name="graphApiFactory">
        /// The <see cref="IGraphApiFactory"/> instance
        /// </param>
        /// <param name="secureStorage">
        /// The <see cref="ISecureStorage"/> instance
        /// </param>
        /// <param name="outgoingDataOperations">
        /// The current <see cref="IOutgoingDataOperations"/> instance
        /// </param>
        /// <param name="oAuthProviderFactory">
        /// The current <see cref="OAuthProviderFactory"/> instance
        /// </param>
        /// <param name="smtpClientFactory">
        /// The current <see cref="SmtpClientFactory"/> instance
        /// </param>
        /// <param name="siteToProcess">
        /// The <see cref="Site"/> instance that has been configured to process.
        /// </param>
        public SmtpInteractorFactory(
            ILogger<ISmtpInteractor> logger,
            IGraphApiFactory graphApiFactory,
            ISecureStorage secureStorage,
            IOutgoingDataOperations outgoingDataOperations,
            IOAuthProviderFactory oAuthProviderFactory,
            ISmtpClientFactory smtpClientFactory,
            ISemaphoreSlimWrapper semaphoreSlimWrapper,
            Site siteToProcess)
        {
            _logger = logger;
            _graphApiFactory = graphApiFactory;
            _secureStorage = secureStorage;
            _outgoingDataOperations = outgoingDataOperations;
            _oAuthProviderFactory = oAuthProviderFactory;
            _smtpClientFactory = smtpClientFactory;
            _semaphoreSlimWrapper = semaphoreSlimWrapper;
            _siteToProcess = siteToProcess;
        }

        /// <inheritdoc />
        public ISmtpInteractor GetSmtpInteractor(string serverType)
        {
            // The match ignores letter case, so "O365" and "o365" both select the Graph API path.
            // Any other value falls back to MailKit, and a null serverType throws here.
            if (serverType.ToLower() == "o365")
            {
                // The Graph API interactor needs only the logger, the Graph factory, the semaphore
                // wrapper and the site. Secure storage, data operations and the OAuth and SMTP
                // client factories are used only on the MailKit path.
                return new GraphApiSmtpInteractor(_logger, _graphApiFactory, _semaphoreSlimWrapper, _siteToProcess);
            }

            // Each call returns a new interactor, and this factory caches none.
            return new MailKitInteractor(_logger, _secureStorage, _outgoingDataOperations, _oAuthProviderFactory, _smtpClientFactory, _siteToProcess);

        }
    }
}
