/*
 * Implements IEmailRetriever over POP3 through IPopClientWrapper, walking the server's messages by
 * a zero-based index. Connect converts protocol, authentication and socket failures into the
 * application's exceptions. The message count is fetched once from the UID list and cached.
 * AreEmailsAvailable compares that count to the index, and GetNextEmail fetches and converts the
 * message at the index before advancing it. MarkEmailAsProcessed deletes by the email's Id, which
 * is that index.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Obverel.Services.Email.Common;
using Obverel.Services.Email.Common.Exceptions;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Common.Models;
using MailKit.Net.Pop3;
using MailKit.Security;
using Microsoft.Extensions.Logging;

using ServiceNotAuthenticatedException = MailKit.ServiceNotAuthenticatedException;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.Pop
{
    public class PopRetriever : IEmailRetriever
    {
        private readonly IPopClientWrapper _popClientWrapper;
        /// <summary>
        /// Null until GetFoundEmailCount first runs, then fixed for the life of the instance.
        /// </summary>
        private int? _foundEmailCount;
        private readonly ILogger<PopRetriever> _logger;
        private readonly IMimeMessageResolver _mimeMessageResolver;
        private readonly MailServerRetrievalSettings _serverRetrievalSettings;
        /// <summary>
        /// Index of the next message; it advances after every GetNextEmail attempt.
        /// </summary>
        private int _emailIndexer;

        public PopRetriever(IPopClientWrapper popClientWrapper, IMimeMessageResolver mimeMessageResolver, ILogger<PopRetriever> logger, MailServerRetrievalSettings serverRetrievalSettings)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _serverRetrievalSettings = serverRetrievalSettings;
            _logger.LogEntry();
            _mimeMessageResolver = mimeMessageResolver;
            _popClientWrapper = popClientWrapper ?? throw new ArgumentNullException(nameof(popClientWrapper));
            _logger.LogExit();
        }

        public async Task<bool> AreEmailsAvailable()
        {
            var count = await GetFoundEmailCount();
            // With 3 messages found and the index at 3, this returns false.
            return count > _emailIndexer;
        }

        public async Task<Email> GetNextEmail()
        {
            try
            {
                _logger.LogEntry();

                //get the next message in the list: counting from 0
                var message = await _popClientWrapper.GetInboxMessageById(_emailIndexer);
                if (message == null)
                {
                    throw new NullReferenceException("Email not found on server");
                }
                // The current index becomes the email's Id, which MarkEmailAsProcessed later uses
                // to delete that message.
                var email = _mimeMessageResolver.ConvertToEmail(message, _emailIndexer, _serverRetrievalSettings.TreatToAddressAsCc, _serverRetrievalSettings.UserId, _serverRetrievalSettings.ReturnAddress);
                _logger.LogOutgoingValues(new { email });
                _logger.LogExit();
                return email;
            }
            catch (Exception)
            {
                // If the count is not yet cached, it is fetched here before logging.
                _logger.Log(LogLevel.Trace, "Failed to retrieve email at index: {emailIndex} out of {emailMaxIndex}", _emailIndexer, await GetFoundEmailCount());
                throw;
            }
            finally
            {
                // Advancing in finally means a message that fails to load or convert is skipped
                // rather than retried.
                _emailIndexer++;
            }
        }

        /// <summary>
        /// Exceptions other than the four caught here propagate unchanged.
        /// </summary>
        public async Task Connect()
        {
            try
            {
                await _popClientWrapper.ConnectToMailServer();
            }
            catch (Pop3ProtocolException exception)
            {
                throw new ServerNotFoundException("Unable to connect to POP server", exception);
            }
            catch (ServiceNotAuthenticatedException exception)
            {
                throw new MailServerAuthenticationException("Unable to authenticate", exception);
            }
            catch (AuthenticationException exception)
            {
                throw new MailServerAuthenticationException("Unable to authenticate", exception);
            }
            catch (SocketException exception)
            {
                throw new ServerNotFoundException("Unable to connect to server", exception);
            }
        }

        public async Task MarkEmailAsProcessed(Email email)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues(new { email });
            // When the session has dropped, nothing is deleted and no error is raised.
            if (_popClientWrapper.IsConnected)
            {
                await _popClientWrapper.DeleteEmail((int)email.Id);
            }
            _logger.LogExit();
        }

        public async Task Disconnect()
        {
            if (_popClientWrapper.IsConnected)
            {
                await _popClientWrapper.Disconnect();
                _logger.Log(LogLevel.Debug, "Disconnecting From Server");
            }
        }

        private async Task<int?> GetFoundEmailCount()
        {
            if (_foundEmailCount != null)
            {
                return _foundEmailCount;
            }

            var emailIds = await _popClientWrapper.GetUnseenEmailIds();
            // A null id list counts as zero messages.
            _foundEmailCount = emailIds?.Count() ?? 0;
            _logger.LogInformation("Found {emailCount} emails", _foundEmailCount);
            return _foundEmailCount;
        }
    }
}
