using Obverel.Domain.Business.OutgoingEmail.Interfaces;
using Obverel.Domain.Business.OutgoingEmail.Models;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Services.Email.Common.Configuration;
using Obverel.Services.Email.Outgoing.Business.Containers;
using Obverel.Services.Email.Outgoing.Business.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using MimeKit;
using Obverel.Services.Email.Outgoing.Business.Properties;

using static Obverel.Domain.Common.Globals.Globals;

namespace Obverel.Services.Email.Outgoing.Business.Interactors
{
    /// <summary>
    /// This class represents an object which will do operations specific to the database connection
    /// it is configured to run for.  All of the logic that is used to start the process, should be
    /// done within this class.  This does not handle IDisposable, thus its clients DO require
    /// self-resource management and execution control using an additional mechanism (like
    /// eg. BackgroundWorker)
    /// </summary>
    public class SiteSpecificProcessInteractor : ISiteSpecificProcessInteractor
    {
        private readonly Site _siteToProcess;
        private readonly IOutgoingDataOperations _outgoingDataOperations;

        private readonly ISmtpInteractorFactory _smtpInteractorFactory;

        private readonly IParametersRepository _parametersRepository;
        /// <summary>
        /// Static, so it is read once per process and shared by all instances. A change to the
        /// setting is not seen until restart.
        /// </summary>
        private static readonly ContentEncoding _applicationContentEncoding = Settings.Default.MessageContentTransferEncoding;

        /// <summary>
        /// Initializes an instance of the <see cref="SiteSpecificProcessInteractor"/> class.
        /// </summary>
        /// <param name="siteToProcess">
        /// The <see cref="Site"/> instance representing the configuration of the
        /// site to process
        /// </param>
        /// <param name="outgoingDataOperations">
        /// The <see cref="IOutgoingDataOperations"/> instance.
        /// </param>
        /// <param name="smtpInteractorFactory">
        /// The <see cref="ISmtpInteractorFactory"/> instance
        /// </param>
        /// <param name="parametersRepository">
        /// The <see cref="IParametersRepository"/> instance
        /// </param>
        public SiteSpecificProcessInteractor(Site siteToProcess, IOutgoingDataOperations outgoingDataOperations, ISmtpInteractorFactory smtpInteractorFactory, IParametersRepository parametersRepository)
        {
            // All dependencies are required, so a null fails at construction rather than partway
            // through processing.
            _siteToProcess = siteToProcess ?? throw new ArgumentNullException(nameof(siteToProcess));
            _outgoingDataOperations = outgoingDataOperations ?? throw new ArgumentNullException(nameof(outgoingDataOperations));
            _smtpInteractorFactory = smtpInteractorFactory ?? throw new InvalidOperationException(nameof(smtpInteractorFactory));
            _parametersRepository = parametersRepository ?? throw new ArgumentNullException(nameof(parametersRepository));
        }

        /// <inheritdoc />
        public async Task<OutgoingEmailProcessingResultCodeStatisticsContainer> RetrieveEmailSendResultsForSite(
            OutgoingEmailServer mailServer,
            CancellationToken cancellationToken)
        {
            // Without a mail server the site still gets an empty statistics container, so this
            // never returns null.
            return mailServer != null
                ? await ProcessOutgoingEmailSendForSite(mailServer, cancellationToken)
                : new OutgoingEmailProcessingResultCodeStatisticsContainer(_siteToProcess.Name);
        }

        /// <inheritdoc />
        public async Task<OutgoingEmailServer> RetrieveOutgoingMailServerForDatabaseConnection()
        {
            // A null server is returned unchanged.
            var server = await _outgoingDataOperations.RetrieveOutgoingMailServer();

            if (server != null)
                server.ContentTransferEncoding = (MimeKitContentEncoding)_applicationContentEncoding;

            return server;
        }

        /// <summary>
        /// Retrieves all outgoing email messages that need to be processed, iterates through
        /// them creating an SMTP message from the respective aggregate root for every entry
        /// in the change list, passes each one to the SMTP mail server for forwarding and
        /// updates the ReturnCode, and Processed fields in the database accordingly
        /// </summary>
        /// <param name="mailServer">
        /// The <see cref="OutgoingEmailServer"/> representing the connection settings
        /// as configured via the database
        /// </param>
        /// <param name="cancellationToken">
        /// The <see cref="CancellationToken"/> instance to use for cancellation notification
        /// </param>
        /// <returns>
        /// The <see cref="OutgoingEmailProcessingResultCodeStatisticsContainer"/> representing the aggregated
        /// results of the attempted SMTP message sends
        /// </returns>
        private async Task<OutgoingEmailProcessingResultCodeStatisticsContainer> ProcessOutgoingEmailSendForSite(
            OutgoingEmailServer mailServer,
            CancellationToken cancellationToken)
        {
            OutgoingEmailProcessingResultCodeStatisticsContainer outgoingEmailProcessingResultCodeStatistics = null;

            // Checked on every run. Cancellation, the site's IsOutgoingActive flag and this global
            // switch must all allow work, or nothing is generated, sent or removed.
            var isOutgoingEmailProcessingEnabledGlobally = await _parametersRepository.GetParameterValueAsBool(
                ApplicationParameter.OutgoingEmailProcessingEnabled,
                false);

            if (!cancellationToken.IsCancellationRequested && _siteToProcess.IsOutgoingActive && isOutgoingEmailProcessingEnabledGlobally)
            {
                // Runs before retrieval, so reminders generated now can be picked up in the same
                // batch.
                await _outgoingDataOperations.GenerateCalendarEventReminderEmails();
                var resultCodeContainer = await _outgoingDataOperations.RetrieveOutgoingEmailsToBeSent(
                    _siteToProcess.CountOfOutgoingMessagesToProcessPerIterationForSite,
                    mailServer);

                if (resultCodeContainer.EmailMessages.Any())
                {
                    // The server type chooses the Graph API or the MailKit interactor for this
                    // run.
                    var sentOutgoingEmailReturnCodes = await _smtpInteractorFactory.GetSmtpInteractor(mailServer.ServerType).SendMessages(
                        mailServer,
                        resultCodeContainer.EmailMessages,
                        cancellationToken);

                    // Codes are written back before statistics are gathered, so the stored results
                    // do not depend on the later steps.
                    await _outgoingDataOperations.UpdateReturnCodesInDatabase(sentOutgoingEmailReturnCodes);

                    outgoingEmailProcessingResultCodeStatistics = GatherReturnCodeStatistics(
                        _siteToProcess.Name,
                        sentOutgoingEmailReturnCodes);
                }

                // Cleanup runs whenever processing is allowed, even when no messages were found.
                await _outgoingDataOperations.RemoveIssueAttachmentsEmailedAsLinksPastDaysToRemainUnauthenticated(mailServer.DaysAttachmentsRemainUnauthenticated);
                await _outgoingDataOperations.RemoveProcessedMessagesPastDaysToRetain(mailServer.DaysToRetainAfterProcessed);
            }

            // Statistics are still null when no messages were retrieved. The empty container keeps
            // the result non-null.
            return outgoingEmailProcessingResultCodeStatistics ?? new OutgoingEmailProcessingResultCodeStatisticsContainer(_siteToProcess.Name);
        }

        /// <summary>
        /// Gathers the result code statistics for a particular site
        /// </summary>
        /// <param name="siteToProcessName">
        /// The site to process name
        /// </param>
        /// <param name="sentOutgoingEmailReturnCodes">
        /// The <see cref="List{SentOutgoingEmailResultCodeContainer}"/> containing the container objects for processed
        /// results codes for this site
        /// </param>
        /// <returns>
        /// The <see cref="OutgoingEmailProcessingResultCodeStatisticsContainer"/> representing the aggregated statistical
        /// information for the all the return codes in the passed list
        /// </returns>
        private OutgoingEmailProcessingResultCodeStatisticsContainer GatherReturnCodeStatistics(
            string siteToProcessName,
            IEnumerable<SentOutgoingEmailResultCodeContainer> sentOutgoingEmailReturnCodes)
        {
            var totalReturnCodeCount = 0;
            var successReturnCodeCount = 0;
            var failureReturnCodeCount = 0;
            var unprocessedReturnCodeCount = 0;

            // A null code counts as unprocessed, not failed, and every entry adds to the total, so
            // total = success + failure + unprocessed. For example, [Success, null,
            // SmtpCommandException] gives 3, 1, 1, 1.
            sentOutgoingEmailReturnCodes.ToList().ForEach(sentOutgoingEmailReturnCode =>
            {
                if (sentOutgoingEmailReturnCode.SmtpOperationResultCode != null)
                {
                    if (sentOutgoingEmailReturnCode.SmtpOperationResultCode == SmtpResultCode.Success)
                    {
                        successReturnCodeCount++;
                    }
                    else
                    {
                        failureReturnCodeCount++;
                    }
                }
                else
                {
                    unprocessedReturnCodeCount++;
                }

                totalReturnCodeCount++;
            });

            return new OutgoingEmailProcessingResultCodeStatisticsContainer(
                siteToProcessName,
                totalReturnCodeCount,
                successReturnCodeCount,
                failureReturnCodeCount,
                unprocessedReturnCodeCount);
        }
    }
}
