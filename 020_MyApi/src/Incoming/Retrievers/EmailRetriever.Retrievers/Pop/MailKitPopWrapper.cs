/*
 * Wraps a MailKit POP3 client for a single mailbox described by MailServerRetrievalSettings. The
 * constructor applies certificate validation, the revocation-check setting and the timeout.
 * ConnectToMailServer must run before anything else: it connects, removes some authentication
 * mechanisms, and then authenticates. The password is either a test password or one decrypted from
 * secure storage. The UID listing, message fetch, delete and disconnect calls all act on that open
 * session.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obverel.Services.Email.Common;
using Obverel.Services.Email.Common.Exceptions;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Obverel.Services.Email.Common.Models;
using MailKit.Net.Pop3;
using Microsoft.Extensions.Logging;

using IPop3Client = MailKit.Net.Pop3.IPop3Client;
using IMailService = MailKit.IMailService;
using IMailSpool = MailKit.IMailSpool;
using ITransferProgress = MailKit.ITransferProgress;
using MimeMessage = MimeKit.MimeMessage;
using AuthenticationException = MailKit.Security.AuthenticationException;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.Pop
{
    public class MailKitPopWrapper : IPopClientWrapper
    {
        private readonly IPop3Client _client;
        private readonly ILogger<MailKitPopWrapper> _logger;
        private readonly ISecurePasswordStorage _securePasswordStorage;
        private readonly IMailboxErrorNotifier _mailboxErrorNotifier;
        private readonly MailServerRetrievalSettings _serverRetrievalSettings;

        public MailKitPopWrapper(MailServerRetrievalSettings serverRetrievalSettings, IPop3Client popClient, ILogger<MailKitPopWrapper> logger,
            ISSLCertificateValidator certificateValidator, ISecurePasswordStorage securePasswordStorage, IMailboxErrorNotifier mailboxErrorNotifier)
        {
            _serverRetrievalSettings = serverRetrievalSettings;
            _client = popClient;
            _securePasswordStorage = securePasswordStorage;
            _mailboxErrorNotifier = mailboxErrorNotifier;
            _logger = logger;
            _client.ServerCertificateValidationCallback = certificateValidator.CertificateValidationCallBack;
            // Revocation checking is on unless the validator reports it disabled.
            _client.CheckCertificateRevocation = !certificateValidator.IsSSLRevocationListCheckDisabled;
            //value in milliseconds: 15 seconds
            _client.Timeout = 15000;
        }

        public bool IsConnected => _client.IsConnected;

        /// <summary>
        /// The id is the message's position on the server. In POP3 a delete only marks the message,
        /// and the server removes it when the session ends with QUIT.
        /// </summary>
        public async Task DeleteEmail(int emailId)
        {
            await _client.DeleteMessageAsync(emailId);
        }

        public Task Disconnect()
        {
            // Passing true sends QUIT, which commits any deletions marked during the session.
            return _client.DisconnectAsync(true);
        }

        public async Task<MimeMessage> GetInboxMessageById(int id)
        {
            _logger.LogEntry();
            // Returns null instead of throwing when the client is not connected.
            var message = _client.IsConnected ? await _client.GetMessageAsync(id) : null;
            _logger.LogExit();
            return message;
        }

        /// <summary>
        /// Requires UIDL and returns every UID the server lists, with no filtering by read state.
        /// </summary>
        public async Task<IEnumerable<string>> GetUnseenEmailIds()
        {
            if (!_client.Capabilities.HasFlag(Pop3Capabilities.UIDL))
            {
                //The email server did not send an UIDL response at the beginning of the connection, 
                //so we cannot depend on it to know which email ids are new
                throw new ServerNotSupportedException("Pop mailbox does not support UIDL capabilities");
            }

            return await _client.GetMessageUidsAsync();
        }

        public async Task ConnectToMailServer()
        {
            await Connect();
            _logger.Log(LogLevel.Debug, "Connected to server {mailboxUrl} on port {mailboxPort}", _serverRetrievalSettings.MailServer, _serverRetrievalSettings.SSLPort);
            RemoveUnusedAuthentication();
            _logger.Log(LogLevel.Debug, "Removed unused authentication methods");
            await Authenticate();
            _logger.Log(LogLevel.Debug, "Authenticated against the mailserver");
        }

        private async Task Authenticate()
        {
            var password = await GetPassword(_serverRetrievalSettings);
            await _client.AuthenticateAsync(_serverRetrievalSettings.UserId, password);
        }

        /// <summary>
        /// A non-blank TestConnectionPassword takes priority. Otherwise the password is decrypted
        /// by PasswordID, and a failure logs an error, sends a mailbox error notification, and
        /// throws SecureDataNotFoundException.
        /// </summary>
        private async Task<string> GetPassword(MailServerRetrievalSettings settings)
        {
            if (!string.IsNullOrWhiteSpace(settings.TestConnectionPassword))
            {
                return settings.TestConnectionPassword;
            }

            var (secureData, resultBool) = await _securePasswordStorage.DecryptPassword(settings.PasswordID);
            if (!resultBool)
            {
                _logger.Log(LogLevel.Error, "Unable to decrypt password for {mailboxId}.", _serverRetrievalSettings.MailboxId);
                await _mailboxErrorNotifier.SendMailboxErrorNotification(_serverRetrievalSettings, "Unable to decrypt password for mailbox.", false);
                throw new SecureDataNotFoundException($"Unable to decrypt password for {_serverRetrievalSettings.MailboxId}.");
            }

            return secureData;
        }

        private async Task Connect()
        {
            // The port is SSLPort only when UseSsl is set and SSLPort has a value, otherwise 110.
            // For example, UseSsl with SSLPort 995 connects to 995 with SslOnConnect, and UseSsl
            // with no SSLPort connects to 110 still using SslOnConnect.
            await _client.ConnectAsync(
                    _serverRetrievalSettings.MailServer,
                    _serverRetrievalSettings.UseSsl && _serverRetrievalSettings.SSLPort != null
                        ? (int)_serverRetrievalSettings.SSLPort
                        : 110,
                    _serverRetrievalSettings.UseSsl
                        ? MailKit.Security.SecureSocketOptions.SslOnConnect
                        : MailKit.Security.SecureSocketOptions.None);
        }

        /// <summary>
        /// Runs after Connect, because MailKit fills the mechanism list from the server's
        /// capabilities during connection. Removing these names leaves AuthenticateAsync to choose
        /// among the rest.
        /// </summary>
        private void RemoveUnusedAuthentication()
        {
            _client.AuthenticationMechanisms.Remove("XOAUTH2");
            _client.AuthenticationMechanisms.Remove("PLAIN");
            _client.AuthenticationMechanisms.Remove("NTLM");
            _client.AuthenticationMechanisms.Remove("GSSAPI");
        }
    }
}
