using System;
using System.Threading.Tasks;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Incoming.MessageProcessor.EmailNotifications
{
    public class QueueItemErrorNotifier : IQueueItemErrorNotifier
    {
        private IMailboxRepository _mailboxRepository;
        private readonly IErrorNotificationProcessor _errorNotificationProcessor;
        private readonly ILogger<QueueItemErrorNotifier> _logger;

        /// <summary>
        /// Queue item error notifier. In the event an error occurs while processing an incoming action an notification is sent to the recipient added to the mailbox by the customer. The notification contents are the original email message content passed to the mailbox.
        /// </summary>
        /// <param name="errorNotificationProcessor">error notification processor</param>
        /// <param name="logger">logger</param>
        /// <param name="mailboxRepository">mailbox repository</param>
        /// <exception cref="ArgumentNullException">logger</exception>
        /// <exception cref="System.ArgumentException">mailboxRepository</exception>
        /// <exception cref="System.ArgumentNullException">
        /// logger
        /// or
        /// errorNotificationProcessor
        /// </exception>
        public QueueItemErrorNotifier(IErrorNotificationProcessor errorNotificationProcessor, ILogger<QueueItemErrorNotifier> logger, IMailboxRepository mailboxRepository)
        {
            // The logger is checked and assigned first, because LogEntry runs on it before the
            // other arguments are checked.
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();
            _mailboxRepository = mailboxRepository ?? throw new ArgumentException(nameof(mailboxRepository));
            _errorNotificationProcessor = errorNotificationProcessor ??
                                          throw new ArgumentNullException(nameof(errorNotificationProcessor));
            _logger.LogExit();
        }

        /// <summary>
        /// Sends the error for queue item.
        /// </summary>
        /// <param name="error">The error.</param>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public async Task SendErrorForQueueItem(string error, QueueItem item)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues(new { error, item });
            // The item must not be null. Its SourceSpecificConfigurationId is the mailbox key used
            // to find who receives the notification.
            var toAddress = await _mailboxRepository.GetNotifyUserForMailbox(item.SourceSpecificConfigurationId);
            // The address lookup must finish first because its result is the To address. The
            // original author, subject, body and HTML flag are passed through unchanged.
            await _errorNotificationProcessor.SendEmailErrorNotification(
                toAddress, error, item.Author, item.Subject, item.Content, item.IsHtmlContent);
            _logger.LogExit();
        }
    }
}
