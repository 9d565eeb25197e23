/*
 * Base for Gmail mail clients that turns the stored OAuth configuration of one mailbox into a SASL
 * OAuth2 mechanism. The constructor takes the Google provider from the factory once.
 * GetOauthAuthMechanism calls GetOAuthProviderSettings, which loads the provider record named by
 * the mailbox's OAuthProviderId and decrypts the client secret and refresh token through
 * GetSecureData. It then swaps the refresh token for an access token. Subclasses call
 * GetOauthAuthMechanism after connecting and pass the result to their client's authenticate call.
 */
using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.Business.OAuth.Providers.Interfaces;
using Obverel.Domain.DataAccess.Repository.OAuth.Interfaces;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Obverel.Services.Email.Common.Models;
using MailKit.Security;
using Microsoft.Extensions.Logging;
using System;
using Obverel.Domain.Models;
using Obverel.Domain.Models.OAuth;
using Obverel.Services.Email.Common.Exceptions;
using Obverel.Services.Email.Common.ExtensionMethods;
using Exceptions_RefreshTokenNotFoundException = Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.Exceptions.RefreshTokenNotFoundException;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers
{
    /// <summary>
    /// This is a wrapper around common aspects of MailKit to retreive Gmail emails utilising OAuth. It should however be noted that Gmails OAuth flow is an atypical OAuth Flow. See more <see href="https://developers.google.com/gmail/imap/xoauth2-protocol#the_sasl_xoauth2_mechanism">Information here</see>.
    /// </summary>
    public class MailKitGmailWrapperBase<TLogger>
    {
        protected readonly ILogger<TLogger> Logger;
        protected readonly MailServerRetrievalSettings ServerRetrievalSettings;
        /// <summary>
        /// Always the Google provider, fixed in the constructor, whatever provider record the
        /// mailbox points to.
        /// </summary>
        protected readonly IOAuthProvider OAuthProvider;
        protected readonly IOAuthProviderRepository OAuthProviderRepository;
        protected readonly ISecurePasswordStorage SecureStorage;

        public MailKitGmailWrapperBase(ILogger<TLogger> logger, MailServerRetrievalSettings serverRetrievalSettings,
             IOAuthProviderFactory oAuthProviderFactory, IOAuthProviderRepository oAuthProviderRepository, ISecurePasswordStorage secureStorage)
        {
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
            ServerRetrievalSettings =
                serverRetrievalSettings ?? throw new ArgumentNullException(nameof(serverRetrievalSettings));
            if (oAuthProviderFactory == null)
                throw new ArgumentNullException(nameof(oAuthProviderFactory));
            // The factory is used only here and is not kept, so the provider cannot change for the
            // life of the instance.
            OAuthProvider = oAuthProviderFactory.GetOAuthProvider(Obverel.Domain.Models.AuthenticationProvider.ProviderType.Google);
            OAuthProviderRepository = oAuthProviderRepository ?? throw new ArgumentNullException(nameof(oAuthProviderRepository));
            SecureStorage = secureStorage ?? throw new ArgumentNullException(nameof(secureStorage));
        }

        protected async System.Threading.Tasks.Task<SaslMechanismOAuth2> GetOauthAuthMechanism()
        {
            var oAuthSettings = await GetOAuthProviderSettings();

            Logger.Log(LogLevel.Debug, "Retrieving auth token for ClientID: `{0}`", oAuthSettings.ClientId);
            // A new access token is requested on every call; nothing here caches it between
            // connections.
            var accessToken = await OAuthProvider.GetAccessTokenFromRefreshToken(oAuthSettings.RefreshToken, oAuthSettings.ClientId, oAuthSettings.ClientSecret);
            // The mechanism pairs the mailbox's UserId with the access token, as the XOAUTH2 login
            // expects, instead of a password.
            return new SaslMechanismOAuth2(ServerRetrievalSettings.UserId, accessToken);
        }

        protected async System.Threading.Tasks.Task<OAuthProviderSettings> GetOAuthProviderSettings()
        {
            // Three checks run in order: provider id set, provider record found, refresh token id
            // set. Each logs an error naming the mailbox and then throws, so no token request
            // starts with incomplete settings.
            if (!ServerRetrievalSettings.OAuthProviderId.HasValue)
            {
                Logger.Log(LogLevel.Error, "OAuth Provider ID can't be found for mailbox {mailboxId}.", ServerRetrievalSettings.MailboxId);
                throw new OAuthProviderNotFoundException(
                    $"OAuth Provider ID can't be found for mailbox {ServerRetrievalSettings.MailboxId}.");
            }

            var oAuthProvider = await OAuthProviderRepository
                .GetById(ServerRetrievalSettings.OAuthProviderId.Value);
            if (oAuthProvider == null)
            {
                Logger.Log(LogLevel.Error, "OAuth Provider can't be found for mailbox {mailboxId}.", ServerRetrievalSettings.MailboxId);
                throw new OAuthProviderNotFoundException(
                    $"OAuth Provider can't be found for mailbox {ServerRetrievalSettings.MailboxId}.");
            }

            if (!oAuthProvider.RefreshTokenId.HasValue)
            {
                Logger.Log(LogLevel.Error,  "Refresh Token can't be found for mailbox {mailboxId}.", ServerRetrievalSettings.MailboxId);
                throw new Exceptions_RefreshTokenNotFoundException(
                    $"Refresh Token can't be found for mailbox {ServerRetrievalSettings.MailboxId}.");
            }

            // The secret and then the token are decrypted one after the other. A failed decryption
            // yields an empty string rather than an exception, so that empty value goes on to the
            // token request.
            return new OAuthProviderSettings
            {
                ClientId = oAuthProvider.ClientId,
                ClientSecret = await GetSecureData(oAuthProvider.ClientSecretId),
                RefreshToken = await GetSecureData(oAuthProvider.RefreshTokenId.Value)
            };
        }

        protected async System.Threading.Tasks.Task<string> GetSecureData(Guid secureDataId)
        {
            // DecryptPassword returns the plain text together with a flag saying whether
            // decryption succeeded.
            var (data, isValid) = await SecureStorage.DecryptPassword(secureDataId);
            if (!isValid)
            {
                Logger.Log(LogLevel.Warning, "Secure data unable to be decrypted.");
                // The warning does not include secureDataId, so the log does not show which stored
                // item failed.
                return string.Empty;
            }
            return data;
        }
    }
}
