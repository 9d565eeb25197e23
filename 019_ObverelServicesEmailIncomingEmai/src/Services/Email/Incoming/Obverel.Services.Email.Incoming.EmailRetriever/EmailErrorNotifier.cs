namespace Obverel.Services.Email.Incoming.EmailRetriever
{
    using Obverel.Services.Email.Common.ExtensionMethods;
    using Obverel.Services.Email.Common.Interactors.Interfaces;
    using Obverel.Services.Email.Common.Models;
    using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Interactor for building and sending an email when an error is encountered
    /// </summary>
    public class EmailErrorNotifier : IEmailErrorNotifier
    {
        private readonly ILogger<EmailErrorNotifier> _logger;
        private readonly IErrorNotificationProcessor _errorNotificationProcessor;
        private readonly MailServerRetrievalSettings _mailServerRetrievalSettings;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailErrorNotifier"/> class.
        /// </summary>
        /// <param name="logger">Where we log stuff.</param>
        /// <param name="errorNotificationProcessor">Builds and sends the error notification email.</param>
        /// <param name="mailServerRetrievalSettings">Settings needed to send the email.</param>
        public EmailErrorNotifier(
            ILogger<EmailErrorNotifier> logger,
            IErrorNotificationProcessor errorNotificationProcessor,
            MailServerRetrievalSettings mailServerRetrievalSettings)
        {
            // The logger is checked and assigned first so LogEntry can run before the other
            // arguments are validated.
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._logger.LogEntry();

            this._errorNotificationProcessor = errorNotificationProcessor ?? throw new ArgumentNullException(nameof(errorNotificationProcessor));
            this._mailServerRetrievalSettings = mailServerRetrievalSettings ?? throw new ArgumentNullException(nameof(mailServerRetrievalSettings));

            this._logger.LogExit();
        }

        /// <inheritdoc/>
        public async Task SendEmailErrorNotification(string error, Retrievers.Email email)
        {
            this._logger.LogEntry();
            // This logs the whole email, body included.
            this._logger.LogIncomingValues(new { error, email });

            // The notice goes to the mailbox's NotifyUser and carries the failing message's
            // sender, subject and body. email is dereferenced without a null check, so it must not
            // be null.
            await this._errorNotificationProcessor.SendEmailErrorNotification(this._mailServerRetrievalSettings.NotifyUser, error, email.FromAddress, email.Subject, email.Body, email.IsHtmlBody);

            this._logger.LogExit();
        }
    }
}
