/*
 * Drains one mailbox. It connects, takes emails one at a time while any remain, and always
 * disconnects afterwards. For each email, CanEmailBeQueued first decides whether it can be queued
 * and gathers an error message. The error notifier tells the sender about problems. The email is
 * then mapped and appended to the queue inside one transaction. Every email is marked as processed
 * unless an exception happened earlier. Most exceptions are logged, and the next email is tried.
 * Four connection and server exception types are not caught here, so they end the run for the
 * caller to handle.
 */
namespace Obverel.Services.Email.Incoming.EmailRetriever
{
    using Obverel.Domain.DataAccess.Models.Legacy.Parameters;
    using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
    using Obverel.Domain.Transactions;
    using Obverel.Services.Email.Common.Exceptions;
    using Obverel.Services.Email.Common.ExtensionMethods;
    using Obverel.Services.Email.Common.Interactors.Interfaces;
    using Obverel.Services.Email.Common.Models;
    using Obverel.Services.Email.Incoming.Common;
    using Obverel.Services.Email.Incoming.EmailRetriever.BlockedKeyword;
    using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers;
    using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.Pop;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// <inheritdoc cref="IEmailProcessor"/>
    /// </summary>
    public class EmailProcessor : IEmailProcessor
    {
        private readonly ILogger<EmailProcessor> _logger;
        private readonly IEmailRetriever _emailRetriever;
        private readonly ILoopViolationChecker _loopViolationChecker;
        private readonly IBlockedKeywordChecker _blockedKeywordChecker;
        private readonly IQueueRepository _queueRepository;
        private readonly IEmailMapper _emailMapper;
        private readonly ITransactionManager _transactionManager;
        private readonly IEmailErrorNotifier _emailErrorNotifier;
        private readonly MailServerRetrievalSettings _mailboxSettings;
        private readonly IParametersRepository _parametersRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailProcessor"/> class.
        /// </summary>
        /// <param name="emailRetriever">Retriever for emails.</param>
        /// <param name="logger">Logger.</param>
        /// <param name="loopViolationChecker">Checks for email loop violations.</param>
        /// <param name="blockedKeywordChecker">Checks emails for blocked keywords.</param>
        /// <param name="queueRepository">Adds emails to the incoming queue.</param>
        /// <param name="emailMapper">Maps custom Email objects to QueueItems.</param>
        /// <param name="transactionManager">Manages appending the email to the queue with attachments.</param>
        /// <param name="emailErrorNotifier"> Sends and email of the error that was encountered.</param>
        /// <param name="mailboxSettings">Connection information for the mailbox.</param>
        /// <param name="parametersRepository">Parameters repository</param>
        public EmailProcessor(
            IEmailRetriever emailRetriever,
            ILogger<EmailProcessor> logger,
            ILoopViolationChecker loopViolationChecker,
            IBlockedKeywordChecker blockedKeywordChecker,
            IQueueRepository queueRepository,
            IEmailMapper emailMapper,
            ITransactionManager transactionManager,
            IEmailErrorNotifier emailErrorNotifier,
            MailServerRetrievalSettings mailboxSettings,
            IParametersRepository parametersRepository)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();

            _emailRetriever = emailRetriever ?? throw new ArgumentNullException(nameof(emailRetriever));
            _loopViolationChecker = loopViolationChecker ?? throw new ArgumentNullException(nameof(loopViolationChecker));
            _blockedKeywordChecker = blockedKeywordChecker ?? throw new ArgumentNullException(nameof(blockedKeywordChecker));
            _queueRepository = queueRepository ?? throw new ArgumentNullException(nameof(queueRepository));
            _emailMapper = emailMapper ?? throw new ArgumentNullException(nameof(emailMapper));
            _transactionManager = transactionManager ?? throw new ArgumentNullException(nameof(transactionManager));
            _emailErrorNotifier = emailErrorNotifier ?? throw new ArgumentNullException(nameof(emailErrorNotifier));
            // These two settings are used only in the migration-date check.
            _mailboxSettings = mailboxSettings;
            _parametersRepository = parametersRepository;

            _logger.LogExit();
        }

        /// <inheritdoc/>
        public async Task<int> ProcessEmails()
        {
            try
            {
                // If Connect throws, the finally block still calls Disconnect.
                await _emailRetriever.Connect();

                return await ProcessEmailWithTimeTracking();
            }
            finally
            {
                await _emailRetriever.Disconnect();
            }
        }

        private async Task<int> ProcessEmailWithTimeTracking()
        {
            var count = 0;
            var stopwatch = Stopwatch.StartNew();
            // count counts attempts, not successes. An email whose failure was logged and
            // swallowed by TryProcessNextEmail is still counted.
            while (await _emailRetriever.AreEmailsAvailable())
            {
                await TryProcessNextEmail();
                count++;
            }
            stopwatch.Stop();
            // The time is logged only when the loop ends normally. An exception that escapes skips
            // this log.
            LogElapsedTime(count, stopwatch);
            return count;
        }

        private void LogElapsedTime(int count, Stopwatch stopwatch)
        {
            // The rate is count divided by elapsed seconds. For example, 12 emails in 4 seconds
            // logs 3.0 emails/second.
            _logger.LogDebug(
                "Retrieved {emailCount} email(s) in {mailboxProcessingTime:s\\.f} seconds -- {singleEmailProcessingTime:F1} emails/second",
                count, stopwatch.Elapsed, (count / stopwatch.Elapsed.TotalSeconds));
        }

        /// <summary>
        /// Exceptions caught here are logged and swallowed, so the while loop goes on to the next
        /// email. In that case the failing email is not marked as processed, because
        /// MarkEmailAsProcessed comes last in ProcessNextEmail.
        /// </summary>
        private async Task TryProcessNextEmail()
        {
            try
            {
                await ProcessNextEmail();
            }
            catch (SaveAttachmentException ex)
            {
                this._logger.LogError(ex, ex.Message);
            }
            catch (Exception ex) when (ShouldHandleProcessEmailException(ex))
            {
                this._logger.LogError(ex, ex.Message);
            }
        }

        /// <summary>
        /// Do not handle these exceptions in ProcessEmails since they will be handled by BackgroundService
        /// and the Email Summarizer
        /// </summary>
        /// <param name="ex">Exception to check</param>
        /// <returns>True if exception should not be rethrown</returns>
        private static bool ShouldHandleProcessEmailException(Exception ex)
        {
            // Returning false leaves the exception unhandled by the filter. It then propagates out
            // of ProcessEmails, after the finally block has disconnected.
            return ex switch
            {
                NoEmailFoundException => false,
                MailServerAuthenticationException => false,
                ServerNotFoundException => false,
                ServerNotSupportedException => false,
                _ => true
            };
        }

        private async Task ProcessNextEmail()
        {
            // currentEmail is used for the checks, the mapping, any notification and the final
            // mark, so all of them see the same message.
            var currentEmail = await _emailRetriever.GetNextEmail();

            (bool emailCanBeQueued, string errorMessage) = await CanEmailBeQueued(currentEmail);

            if (emailCanBeQueued)
            {
                // Mapping and Append run in one transaction, so an attachment save failure inside
                // it fails the whole queue insert.
                try
                {
                    await _transactionManager.PerformActionInTransactionAsync(async () =>
                    {
                        var email = await _emailMapper.ToQueueItem(currentEmail);
                        await _queueRepository.Append(email, errorMessage);
                        this._logger.Log(LogLevel.Information, "Email added to queue successfully");
                    });
                }
                catch (SaveAttachmentException ex)
                {
                    // The sender is notified before the exception is rethrown. TryProcessNextEmail
                    // then logs it, and this email is not marked as processed.
                    await _emailErrorNotifier.SendEmailErrorNotification(ex.Message, currentEmail);

                    throw;
                }
            }

            // This line is reached whether or not the email was queued. For example, an email with
            // no from address is not queued, but it is still marked so that it is not fetched
            // again.
            await _emailRetriever.MarkEmailAsProcessed(currentEmail);
        }

        /// <summary>
        /// The only case that returns false is a null or empty from address. Loop violations,
        /// blocked keywords and pre-migration dates still queue the email, but each adds text to
        /// the error message stored with it.
        /// </summary>
        private async Task<(bool emailCanBeQueued, string errorMessage)> CanEmailBeQueued(Retrievers.Email email)
        {
            // This check uses IsNullOrEmpty. A from address of only whitespace passes here, and
            // IsLoopViolation then throws ArgumentException, which TryProcessNextEmail logs.
            if (string.IsNullOrEmpty(email.FromAddress))
            {
                this._logger.Log(LogLevel.Error, "Email is missing a from address");
                await _emailErrorNotifier.SendEmailErrorNotification("Email is missing a from address", email);
                return (false, "Email is missing a from address");
            }

            var errorMessage = "";

            // DateTime.Now passes local time as the reference for the loop window.
            if (await _loopViolationChecker.IsLoopViolation(email, DateTime.Now))
            {
                this._logger.Log(LogLevel.Error, "Email meets loop violation rules.");
                errorMessage = "Email meets loop violation rules.";
            }

            var blockedKeywords = (await _blockedKeywordChecker.ContainsBlockedKeyword(email)).ToArray();

            if (blockedKeywords.Any())
            {
                this._logger.Log(LogLevel.Error, "Email contains blocked keyword(s): ");
                // errorMessage is either empty or the loop text at this point, so the length test
                // only decides whether a separating space is needed. For a loop violation with
                // keywords a and b, the result is "Email meets loop violation rules. Email
                // contains blocked keyword(s): a, b".
                errorMessage += (errorMessage.Length > 1
                    ? " Email contains blocked keyword(s): "
                    : "Email contains blocked keyword(s): ") + string.Join(", ", blockedKeywords);
            }

            // The notification is sent before the migration check, so the possible-duplicate note
            // is stored with the queue item but never emailed.
            if (errorMessage is not "")
            {
                await _emailErrorNotifier.SendEmailErrorNotification(errorMessage, email);
            }

            if (await IsEmailOlderThenMigrationDate(email.SentDate))
            {
                this._logger.Log(LogLevel.Error, "An email from {emailSentDate} was found. Marking as possible duplicate", email.SentDate);
                // When no other problem was found, the message keeps a leading space: " Email may
                // have already been processed".
                errorMessage += " Email may have already been processed";
            }

            return (true, errorMessage);
        }

        private async Task<bool> IsEmailOlderThenMigrationDate(DateTimeOffset emailSentDate)
        {
            // The time zone settings are read even when DateMigratedToPop is null.
            var timeZoneSettings = await _parametersRepository.GetTimeZoneSettings();
            // The migration date is stored in the configured time zone and converted to UTC, so it
            // can be compared with the email's UTC sent time.
            var mailboxMigratedToTimeZone = _mailboxSettings.DateMigratedToPop?.ToUtc(timeZoneSettings.TimeZone);

            // With no migration date the result is false. Otherwise an email sent strictly before
            // the migration moment counts as older.
            return mailboxMigratedToTimeZone is not null && emailSentDate.UtcDateTime < mailboxMigratedToTimeZone;
        }
    }
}
