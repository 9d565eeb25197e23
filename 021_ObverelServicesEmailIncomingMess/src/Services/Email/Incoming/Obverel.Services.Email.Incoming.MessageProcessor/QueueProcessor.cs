/*
 * Drains the queue of ready incoming-email items, sends each through the message processor and
 * records the outcome on that item. A run happens only when incoming email is enabled and the
 * licence is in compliance. Each run is timed, its throughput is logged, and queue entries older
 * than seven days are then cleaned up. TryProcessSingleQueueItem catches the processor's
 * exceptions, so a failing item is marked with an error and the loop moves on to the next one.
 */
using Obverel.Domain.Business.Licensing.Interfaces;
using Obverel.Domain.DataAccess.Repository.Legacy.Email.Interfaces;
using Obverel.Services.Email.Common.ExtensionMethods;
using Obverel.Services.Email.Incoming.Common;
using Obverel.Services.Email.Incoming.MessageProcessor.EmailNotifications;
using Obverel.Services.Email.Incoming.MessageProcessor.Exceptions;
using Microsoft.Extensions.Logging;
using System.Diagnostics;

namespace Obverel.Services.Email.Incoming.MessageProcessor
{
    public class QueueProcessor : IQueueProcessor
    {
        private readonly IQueueRepository _queue;
        private readonly IMessageProcessor _messageProcessor;
        private readonly IParametersRepository _parametersRepository;
        private readonly ILogger<QueueProcessor> _logger;
        private readonly IQueueItemErrorNotifier _queueItemErrorNotifier;
        private readonly ILicenseComplianceDetailsInteractor _licensingRepository;

        public QueueProcessor(
            IQueueRepository queue,
            IMessageProcessor messageProcessor,
            IParametersRepository parametersRepository,
            IQueueItemErrorNotifier queueItemErrorNotifier,
            ILicenseComplianceDetailsInteractor licensingRepository,
            ILogger<QueueProcessor> logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _logger.LogEntry();
            _queue = queue ?? throw new ArgumentNullException(nameof(queue));
            _messageProcessor = messageProcessor ?? throw new ArgumentNullException(nameof(messageProcessor));
            _parametersRepository = parametersRepository ?? throw new ArgumentNullException(nameof(parametersRepository));
            _queueItemErrorNotifier = queueItemErrorNotifier ?? throw new ArgumentNullException(nameof(queueItemErrorNotifier));
            _licensingRepository = licensingRepository ?? throw new ArgumentNullException(nameof(licensingRepository));
            _logger.LogExit();
        }

        /// <summary>
        /// HasErrors short-circuits, so Data is not read when the compliance lookup fails; a failed
        /// lookup counts as out of compliance and blocks the run.
        /// </summary>
        private async Task<bool> IsLicenseOutOfCompliance()
        {
            var response = await _licensingRepository.GetComplianceDetails();

            return response.HasErrors || response.Data.IsOutOfCompliance;
        }

        public async Task ProcessAvailableMessages()
        {
            _logger.LogEntry();

            // The feature flag is checked before the licence, so the licence lookup happens only
            // when incoming email is enabled.
            if (!await _parametersRepository.IsIncomingEmailEnabled())
                _logger.LogInformation("The Message Processor did not run because the Incoming Email feature was disabled");
            else if (await IsLicenseOutOfCompliance())
                _logger.LogInformation("The Message Processor did not run because the License is out of compliance");
            else
            {
                var stopwatch = Stopwatch.StartNew();

                int countProcessed = await ProcessAllMessages();

                stopwatch.Stop();

                LogProcessingTime(countProcessed, stopwatch);

                // Cleanup runs only after a processing run. The cutoff is local time minus seven
                // days.
                await _queue.CleanupOlderThan(DateTime.Now.AddDays(-7));
            }

            _logger.LogExit();
        }

        /// <summary>
        /// The loop ends only when GetNextReadyQueueItem returns null. The count includes items
        /// that failed, since each attempted item is counted.
        /// </summary>
        private async Task<int> ProcessAllMessages()
        {
            var queueItem = await GetFirstQueueItem();
            int count = 0;

            while (queueItem is not null)
            {
                await TryProcessSingleQueueItem(queueItem);
                queueItem = await _queue.GetNextReadyQueueItem();
                count++;
            }

            return count;
        }

        /// <summary>
        /// The "no items" message is logged once, only when the queue is empty at the start of a
        /// run.
        /// </summary>
        private async Task<QueueItem?> GetFirstQueueItem()
        {
            var queueItem = await _queue.GetNextReadyQueueItem();

            if (queueItem is null)
                _logger.LogInformation("No queue items to process");

            return queueItem;
        }

        /// <summary>
        /// Throughput is count divided by elapsed seconds; for example, 10 items in 4.0 seconds log
        /// as "2.5".
        /// </summary>
        private void LogProcessingTime(int countProcessed, Stopwatch stopwatch)
        {
            double seconds = stopwatch.Elapsed.TotalSeconds;

            _logger.LogDebug(
                "Processed {queueItemCount} message(s) in {processingTime:F1} seconds -- {singleQueueItemProcessingTime:F1} items/second",
                countProcessed,
                seconds.ToString("F1"),
                (countProcessed / seconds).ToString("F1")
            );
        }

        /// <summary>
        /// ReplyOnlyMailboxException is logged as a warning and stored as the item's status without
        /// a notification. Any other exception is logged as an error, stored, and also sent through
        /// the error notifier. Exceptions thrown while recording or notifying are not caught here
        /// and leave the processing loop.
        /// </summary>
        private async Task TryProcessSingleQueueItem(QueueItem queueItem)
        {
            try
            {
                var (statusMessage, issueNbr) =
                    await _messageProcessor.ProcessSingleMessage(queueItem);

                await _queue.SetSuccessResults(queueItem, statusMessage, issueNbr);
            }
            catch (ReplyOnlyMailboxException ex)
            {
                _logger.LogWarning(ex, ex.Message);

                await _queue.SetErrorStatusMessage(queueItem, ex.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);

                await _queue.SetErrorStatusMessage(queueItem, ex.Message);
                await _queueItemErrorNotifier.SendErrorForQueueItem(ex.Message, queueItem);
            }
        }
    }
}
