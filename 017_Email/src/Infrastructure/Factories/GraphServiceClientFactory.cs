/*
 * Builds a GraphServiceClient for the Microsoft application set up for a mailbox. CreateClient
 * looks the application up by id, CreateCredential chooses certificate or client secret sign-in
 * from its AuthMethod, and DecryptSecureData turns each stored secret id into plain text through
 * the secure password storage. A missing id or an unknown application raises
 * MailServerAuthenticationException, and secret data that fails to decrypt raises
 * SecureDataNotFoundException.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Azure.Core;
using Azure.Identity;
using Obverel.Domain.DataAccess.Repository.Microsoft.Interfaces;
using Obverel.Domain.Models.Microsoft;
using Obverel.Services.Email.Common.Exceptions;
using Obverel.Services.Email.Common.Infrastructure.Factories.Interfaces;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Graph;

namespace Obverel.Services.Email.Common.Infrastructure.Factories
{
    /// <summary>
    /// Creates a Microsoft Graph client signed in as the Microsoft (Entra ID) application configured for a mailbox.
    /// </summary>
    public class GraphServiceClientFactory : IGraphServiceClientFactory
    {
        /// <summary>
        /// The .default scope asks for the application permissions already granted to the app in
        /// its tenant, which client credential sign-in needs.
        /// </summary>
        private static readonly string[] _scopes = { "https://graph.microsoft.com/.default" };

        private readonly ILogger<GraphServiceClientFactory> _logger;
        private readonly ISecurePasswordStorage _securePasswordStorage;
        private readonly IMicrosoftApplicationRepository _microsoftApplicationRepository;

        public GraphServiceClientFactory(ILogger<GraphServiceClientFactory> logger, ISecurePasswordStorage securePasswordStorage,
            IMicrosoftApplicationRepository microsoftApplicationRepository)
        {
            _logger = logger;
            _securePasswordStorage = securePasswordStorage;
            _microsoftApplicationRepository = microsoftApplicationRepository;
        }

        public async Task<GraphServiceClient> CreateClient(Guid? office365ApplicationId)
        {
            // A null id skips the lookup and is handled the same as an unknown application.
            var application = office365ApplicationId.HasValue
                ? await _microsoftApplicationRepository.GetById(office365ApplicationId.Value)
                : null;
            if (application == null)
            {
                throw new MailServerAuthenticationException($"The Microsoft application ({office365ApplicationId}) could not be found.");
            }

            _logger.LogDebug("Signing in to Microsoft Graph as application {clientId}.", application.ClientId);
            return new GraphServiceClient(await CreateCredential(application), _scopes);
        }

        private async Task<TokenCredential> CreateCredential(MicrosoftApplicationRow application)
        {
            // Certificate sign-in needs the PKCS#12 certificate, stored as Base64 text, and its
            // password; any other AuthMethod uses a client secret.
            if (application.AuthMethod == MicrosoftApplicationAuthMethod.Certificate)
            {
                var certificate = await DecryptSecureData(application.CertificateId);
                var password = await DecryptSecureData(application.CertificatePasswordId);
                // Convert.FromBase64String throws FormatException when the stored certificate text
                // is not valid Base64, and ArgumentNullException when the certificate id was null
                // and decryption returned null.
                return new ClientCertificateCredential(application.TenantId, application.ClientId,
                    X509CertificateLoader.LoadPkcs12(Convert.FromBase64String(certificate), password));
            }

            return new ClientSecretCredential(application.TenantId, application.ClientId, await DecryptSecureData(application.ClientSecretId));
        }

        private async Task<string> DecryptSecureData(Guid? secureDataId)
        {
            // A missing id returns null without calling the storage, and the caller passes that
            // null on into the credential.
            if (!secureDataId.HasValue)
            {
                return null;
            }

            // DecryptPassword reports success in isValid, and data is used only when it is true.
            var (data, isValid) = await _securePasswordStorage.DecryptPassword(secureDataId.Value);
            return isValid ? data : throw new SecureDataNotFoundException("The Microsoft application secret could not be decrypted.");
        }
    }
}
