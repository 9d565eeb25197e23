/*
 * Gmail POP3 client built on MailKit that always connects to pop.gmail.com on port 995 with TLS
 * from the start. It logs in with the OAuth2 mechanism built by the base class.
 * ConnectToMailServer must run first. After it, GetUnseenEmailIds lists UIDs, GetInboxMessageById
 * downloads one message by index, and DeleteEmail marks a message for deletion. Disconnect then
 * ends the session with QUIT, which in POP3 is when the marked deletions take effect. Certificate
 * checks are handed to the injected validator in the constructor.
 */
using Obverel.Services.Email.Common;
using Obverel.Services.Email.Common.Models;
using MailKit.Net.Pop3;
using MailKit.Security;
using Microsoft.Extensions.Logging;
using MimeKit;
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Threading.Tasks;
using Obverel.Domain.Business.OAuth.Interfaces;
using Obverel.Domain.DataAccess.Repository.OAuth.Interfaces;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Obverel.Services.Email.Common.ExtensionMethods;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.Pop
{
    /// <summary>
    /// This is a wrapper around the MailKit Pop.Gmail library to retreive Gmail emails utilising OAuth. It should however be noted that Gmails OAuth flow is an atypical OAuth Flow. See more <see href="https://developers.google.com/gmail/imap/xoauth2-protocol#the_sasl_xoauth2_mechanism">Information here</see>.
    /// </summary>
    public class MailKitGmailPopWrapper: MailKitGmailWrapperBase<MailKitGmailPopWrapper>, IPopClientWrapper
    {
        private const string _gmailPopServer = "pop.gmail.com";
        private const int _gmailPopPort = 995;
        private readonly IPop3Client _client;

        public MailKitGmailPopWrapper(MailServerRetrievalSettings serverRetrievalSettings, IPop3Client client, ILogger<MailKitGmailPopWrapper> logger, ISSLCertificateValidator certificateValidator, IOAuthProviderFactory oAuthProviderFactory, IOAuthProviderRepository oAuthProviderRepository, ISecurePasswordStorage secureStorage) : base(logger, serverRetrievalSettings, oAuthProviderFactory, oAuthProviderRepository, secureStorage)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
            if (certificateValidator == null)
                throw new ArgumentNullException(nameof(certificateValidator));
            // Server certificates are judged by the validator's callback rather than the default
            // check.
            _client.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(certificateValidator.CertificateValidationCallBack);
            // The revocation check is turned off when the validator reports it as disabled in
            // configuration.
            _client.CheckCertificateRevocation = !certificateValidator.IsSSLRevocationListCheckDisabled;
            // The value is in milliseconds: 15 seconds for each network operation.
            _client.Timeout = 15_000; //was default 2 minutes which is too long,
        }

        public bool IsConnected => _client.IsConnected;
        public async Task DeleteEmail(int emailId)
        {
            // The int is the message's index in the current session, not its UID.
            await _client.DeleteMessageAsync(emailId);
        }

        public async Task Disconnect()
        {
             // Passing true sends QUIT, which commits the deletions marked in this session.
             await _client.DisconnectAsync(true);
        }

        public async Task<MimeMessage> GetInboxMessageById(int id)
        {
            Logger.LogEntry();
            // Returns null instead of throwing when the client is not connected.
            var message = _client.IsConnected ? await _client.GetMessageAsync(id) : null;
            Logger.LogExit();
            return message;
        }

        public async Task<IEnumerable<string>> GetUnseenEmailIds()
        {
            // UIDL is the POP3 command that lists message UIDs; without it the server cannot
            // provide them, so the call fails early.
            if (!_client.Capabilities.HasFlag(Pop3Capabilities.UIDL))
            {
                throw new ServerNotSupportedException("Pop mailbox does not support UIDL capabilities");
            }

            // Returns every UID the server lists; POP3 itself keeps no seen or unseen flag.
            return await _client.GetMessageUidsAsync();
        }

        public async Task ConnectToMailServer()
        {
            await _client.ConnectAsync(_gmailPopServer, _gmailPopPort, SecureSocketOptions.SslOnConnect);
            Logger.Log(LogLevel.Debug, "Connected to server {mailboxUrl} on port {mailboxPort}", ServerRetrievalSettings.MailServer, ServerRetrievalSettings.SSLPort);
            // Order matters: connect, remove mechanisms, fetch a fresh access token, then
            // authenticate with OAuth2.
            RemoveUnusedAuthentication();
            Logger.Log(LogLevel.Debug, "Removed unused authentication methods");
            var oauth = await GetOauthAuthMechanism();
            await _client.AuthenticateAsync(oauth);
            Logger.Log(LogLevel.Debug, "Authenticated against the mailserver");
        }

        private void RemoveUnusedAuthentication()
        {
            // Removes PLAIN, NTLM and GSSAPI from the client's list of authentication mechanisms.
            _client.AuthenticationMechanisms.Remove("PLAIN");
            _client.AuthenticationMechanisms.Remove("NTLM");
            _client.AuthenticationMechanisms.Remove("GSSAPI");
        }


    }
}
