/*
 * Decides whether a new email breaks the mailbox's loop rule. It counts queue items from the same
 * author, added to the same mailbox within the last LoopViolationTimeInMinutes. It reports a
 * violation when that count reaches LoopViolationCount. The whole queue summary is loaded on each
 * call and filtered in memory.
 */
namespace Obverel.Services.Email.Incoming.EmailRetriever
{
    using Obverel.Services.Email.Common.ExtensionMethods;
    using Obverel.Services.Email.Common.Models;
    using Obverel.Services.Email.Incoming.Common;
    using Obverel.Services.Email.Incoming.EmailRetriever.Retrievers;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Class used to determine if email will violate loop violation rule.
    /// </summary>
    public class LoopViolationChecker : ILoopViolationChecker
    {
        private readonly MailServerRetrievalSettings _mailServerRetrievalSettings;
        private readonly IQueueRepository _queue;
        private readonly ILogger<LoopViolationChecker> _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoopViolationChecker"/> class.
        /// </summary>
        /// <param name="mailServerRetrievalSettings">Loop violation rule to follow.</param>
        /// <param name="queue">Queue containing next imported tasks.</param>
        /// <param name="logger">Logger.</param>
        public LoopViolationChecker(
            MailServerRetrievalSettings mailServerRetrievalSettings,
            IQueueRepository queue,
            ILogger<LoopViolationChecker> logger)
        {
            this._logger = logger;
            this._logger.LogEntry();
            this._logger.LogIncomingValues(new
            {
                mailServerRetrievalSettings,
                queue,
            });
            this._mailServerRetrievalSettings = mailServerRetrievalSettings;
            this._queue = queue;
            this._logger.LogExit();
        }

        /// <summary>
        /// A null email or a null, empty or whitespace-only from address throws before the queue is
        /// read.
        /// </summary>
        private static void AssertEmailIsValid(Retrievers.Email emailToCheck)
        {
            if (emailToCheck is null)
            {
                throw new ArgumentNullException();
            }

            if (string.IsNullOrWhiteSpace(emailToCheck.FromAddress))
            {
                throw new ArgumentException($"{nameof(emailToCheck)} is missing {nameof(emailToCheck.FromAddress)}");
            }
        }

        private async Task<int> CountMessagesFromAddressWithinTimeLimit(Retrievers.Email emailToCheck, DateTime currentTime)
        {
            // Every queue item summary is fetched. The filtering happens in memory in
            // DoesMessageCountAgainstLoopViolation.
            var queue = await this._queue.GetQueueItemSummary();
            return queue.Count(qi => this.DoesMessageCountAgainstLoopViolation(qi, emailToCheck, currentTime));
        }

        private bool DoesMessageCountAgainstLoopViolation(QueueItemSummary queueItem, Retrievers.Email email, DateTime currentTime)
        {
            // The author match uses ordinary string equality, so it is case-sensitive. The window
            // start is inclusive. For example, with 30 minutes and a current time of 10:00, items
            // added at 9:30 or later count.
            return queueItem.Author == email.FromAddress &&
                   queueItem.TimeAdded >= currentTime.AddMinutes(0 - this._mailServerRetrievalSettings.LoopViolationTimeInMinutes) &&
                   queueItem.SourceSpecificConfigurationId == this._mailServerRetrievalSettings.MailboxId;
        }

        /// <inheritdoc/>
        public async Task<bool> IsLoopViolation(Retrievers.Email emailToCheck, DateTime currentTime)
        {
            this._logger.LogEntry();
            this._logger.LogIncomingValues(new { emailToCheck, currentTime });
            AssertEmailIsValid(emailToCheck);

            var emailAppearanceCount = await CountMessagesFromAddressWithinTimeLimit(emailToCheck, currentTime);

            // A LoopViolationCount of zero or less turns the rule off. With a count of 3, the
            // third matching queue item already makes the new email a violation.
            var to_return = this._mailServerRetrievalSettings.LoopViolationCount > 0 &&
                   emailAppearanceCount >= this._mailServerRetrievalSettings.LoopViolationCount;
            this._logger.LogOutgoingValues(new { to_return });
            this._logger.LogExit();
            return to_return;
        }
    }
}
