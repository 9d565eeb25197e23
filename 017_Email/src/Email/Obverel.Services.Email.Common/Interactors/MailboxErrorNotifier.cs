/*
 * Turns a mailbox's retrieval settings into a mailbox error notice and hands it to the error
 * notification processor. The processor decides whether the notice is sent and to which addresses,
 * so this class only maps fields and logs entry, arguments and exit around the call.
 */
using System;
using System.Threading.Tasks;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Common.Interactors.Interfaces;
using Obverel.Services.Email.Common.Models;
using Microsoft.Extensions.Logging;

namespace Obverel.Services.Email.Common.Interactors
{
    public class MailboxErrorNotifier : IMailboxErrorNotifier
    {
        private readonly ILogger<MailboxErrorNotifier> _logger;
        private readonly IErrorNotificationProcessor _errorNotificationProcessor;
        
        public MailboxErrorNotifier(ILogger<MailboxErrorNotifier> logger, IErrorNotificationProcessor errorNotificationProcessor)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();

            _errorNotificationProcessor = errorNotificationProcessor ?? throw new ArgumentNullException(nameof(errorNotificationProcessor));
            
            _logger.LogExit();
        }
        
        /// <summary>
        /// NotifyUser becomes the user whose email records receive the notice, UserId fills the
        /// account id slot (the one shortened on overlong notices), MailServer fills the server
        /// slot and MailboxId fills the mailbox number.
        /// </summary>
        public async Task SendMailboxErrorNotification(MailServerRetrievalSettings mailServerRetrievalSettings, string errorMessage, bool isErrorMessageHtml = false)
        {
            _logger.LogEntry();
            _logger.LogIncomingValues(new {mailServerRetrievalSettings, errorMessage, isErrorMessageHtml});
            
            await _errorNotificationProcessor.SendMailboxErrorNotification(
                                                                           mailServerRetrievalSettings.NotifyUser,
                                                                           mailServerRetrievalSettings.UserId,
                                                                           mailServerRetrievalSettings.MailServer,
                                                                           mailServerRetrievalSettings.MailboxId,
                                                                           errorMessage,
                                                                           isErrorMessageHtml);
            
            _logger.LogExit();
        }
    }
}
