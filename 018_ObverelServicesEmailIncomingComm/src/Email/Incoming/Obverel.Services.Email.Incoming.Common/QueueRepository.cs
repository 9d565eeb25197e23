/*
 * Keeps incoming email messages in a SQL Server queue and hands them out one at a time for
 * processing. Append writes the message row, its CC rows, its attachment rows and files, and then
 * a status row. That status row starts as Ready, or as Error when an error message is given.
 * GetNextReadyQueueItem claims one Ready status row by switching it to Processing and returns the
 * message with its CC addresses and attachments. The caller then closes the item with
 * SetSuccessResults or SetErrorStatusMessage, both keyed on the item's ProcessingId.
 * CleanupOlderThan purges old messages and their attachment folders, and GetQueueItemSummary
 * serves per-message summaries through a cache that Append also feeds.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using Obverel.Domain.Models;
using Obverel.Domain.Transactions;
using Obverel.Services.Email.Common.ExtensionMethods;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.Common
{
    /// <summary>
    /// Every database call goes through PerformActionOnOpenConnection from the base class, and the
    /// public methods bracket their work with Logger entry and exit calls.
    /// </summary>
    public class QueueRepository : DapperBase, IQueueRepository
    {
        /// <summary>
        /// Ready starts at 2, so Processing, Success and Error are 3, 4 and 5. The SQL below
        /// inlines these numbers through Dapper's {=Name} literal syntax, and the insert query
        /// compares against 2 directly, so renumbering Ready would desynchronise it.
        /// </summary>
        public enum QueueStatus
        { 
            Ready = 2,
            Processing,
            Success,
            Error
        }

        /// <summary>
        /// Closes a claimed status row as Error. Id is the status row id (ProcessingId), not the
        /// message id, and TimeProcessed comes from the server clock.
        /// </summary>
        private const string _sqlToSetStatusMessageOnError = @"
            UPDATE IncomingMessageQueueProcessStatus 
                SET Status = {=Status}, 
                    StatusMessage = @StatusMessage,
                    TimeProcessed = GetDate()
                WHERE Id = @Id";

        /// <summary>
        /// TimeProcessed stays NULL only when Status is the literal 2 (Ready); an Error row is
        /// stamped at once because it will never be claimed. OUTPUT returns the server's TimeAdded
        /// so the summary cache gets the same timestamp as the table.
        /// </summary>
        private const string _sqlToInsertStatusMessage = @"INSERT INTO IncomingMessageQueueProcessStatus
        (IncomingMessageQueueId, TimeAdded, TimeProcessed, Status, StatusMessage)
        OUTPUT INSERTED.TimeAdded
        VALUES(@Id, GetDate(), CASE WHEN {=Status} = 2 THEN Null ELSE GetDate() END, {=Status}, @StatusMessage)";


        private readonly ITransactionManager _transactionManager;
        private readonly IFileSystemInteractor _fileSystemInteractor;
        /// <summary>
        /// InsertQueueItem adds each new message's summary here right after writing its rows.
        /// </summary>
        private readonly ConcurrentList<QueueItemSummary> _queueItemSummaryCache;
        /// <summary>
        /// Same as the error update, but also stores the issue number passed to SetSuccessResults.
        /// </summary>
        private const string _sqlToSetStatusMessageOnSuccess = @"
            UPDATE IncomingMessageQueueProcessStatus 
                SET Status = {=Status},
                    StatusMessage = @StatusMessage,
                    TimeProcessed = GetDate(),
                    IssueNbr = @IssueNbr
                WHERE Id = @Id";
        /// <summary>
        /// OUTPUT INSERTED.Id returns the new message id, which then keys the CC, attachment and
        /// status rows.
        /// </summary>
        private const string _insertNewMessageQuery = @"
            INSERT INTO IncomingMessageQueue 
                (SourceSpecificConfigurationId,
                Content,
                ContentEx,
                IsHtmlContent,
                Subject,
                SubjectEx,
                Author,
                AuthorName)
                OUTPUT INSERTED.Id
                VALUES
                (@SourceSpecificConfigurationId, @Content, @ContentEx, @IsHtmlContent, @Subject, @SubjectEx, @Author, @AuthorName)";
        private const string _insertNewCcAddressQuery = @"INSERT INTO IncomingMessageQueueCcAddresses
                    (IncomingMessageQueueId, CcAddress, CcName) VALUES (@messageId, @ccAddress, @ccName)";

        private const string _markAsProcessingAndSelectMessagesQuery = @"
            DECLARE @Updated TABLE(ID UNIQUEIDENTIFIER)
            UPDATE TOP(1) IncomingMessageQueueProcessStatus
                WITH (UPDLOCK, READPAST) 
                SET Status = {=ProcessingStatus}
                OUTPUT INSERTED.Id inTo @Updated
                WHERE Status = {=ReadyStatus}

            SELECT IncomingMessageQueueProcessStatusId As Id, 
                timeAdded, 
                sourceSpecificConfigurationId, 
                content AS ContentLegacy,
                contentex AS Content,
                isHtmlContent, 
                subject AS SubjectLegacy,
                subjectex AS Subject,
                author,
                authorName
            FROM vwIncomingMessageQueueAndStatus
            INNER JOIN @Updated As Updated ON  vwIncomingMessageQueueAndStatus.IncomingMessageQueueProcessStatusId = Updated.Id";

        /// <summary>
        /// Looks up CCs by status row id, joining through the status table to reach the message id
        /// the CC rows are keyed on.
        /// </summary>
        private const string _sqlToSelectCcUsersForQueueItem = @"
            SELECT CcAddress AS Address, CcName AS Name
            FROM IncomingMessageQueueCCAddresses cc
            INNER JOIN IncomingMessageQueueProcessStatus status ON status.IncomingMessageQueueId = cc.IncomingMessageQueueId
            WHERE status.Id = @Id";

        /// <summary>
        /// Counter for generated attachment names; it lives per repository instance and is never
        /// reset.
        /// </summary>
        private int _untitledAttachmentIndex;

        /// <summary>
        /// Also keyed by status row id, joined through the status table like the CC query.
        /// </summary>
        private const string _selectAttachmentsCorrespondingToMessage = @"
            SELECT attachment.Id, attachment.IncomingMessageQueueId, attachment.Name, attachment.FileSize
			FROM IncomingMessageQueueAttachments attachment
            INNER JOIN IncomingMessageQueueProcessStatus status ON status.IncomingMessageQueueId = attachment.IncomingMessageQueueId
            WHERE status.Id = @Id";

         
        private const string _sqlToDeleteOlderThan = @"
                DECLARE @IdList TABLE (Id UNIQUEIDENTIFIER)
                INSERT INTO @IdList (Id) SELECT Id FROM IncomingMessageQueue mq WHERE [mq].[Id] != ALL( SELECT [mqs].[IncomingMessageQueueId] FROM [IncomingMessageQueueProcessStatus] [mqs] WHERE [mqs].[TimeAdded] >  @OlderThanDate)
                SELECT Id from @IdList PURGING WHERE EXISTS(SELECT Id from IncomingMessageQueueAttachments ATT WHERE ATT.IncomingMessageQueueId = PURGING.Id)
                DELETE FROM IncomingMessageQueueCcAddresses WHERE IncomingMessageQueueId IN (SELECT Id from @IdList)
                DELETE FROM IncomingMessageQueueAttachments WHERE IncomingMessageQueueId IN (SELECT Id from @IdList)
                DELETE FROM IncomingMessageQueueProcessStatus WHERE IncomingMessageQueueId IN (SELECT Id from @IdList)
                DELETE FROM IncomingMessageQueue WHERE Id IN (SELECT Id from @IdList)";

        public QueueRepository(IDbConnection connection,
            ILogger<QueueRepository> logger, ITransactionManager transactionManager, IFileSystemInteractor fileSystemInteractor) : base(connection, logger)
        {
            Logger.LogEntry();
            // Only transactionManager is null-checked here.
            _transactionManager = transactionManager ?? throw new ArgumentNullException(nameof(transactionManager));
            _fileSystemInteractor = fileSystemInteractor;
            // The cache starts empty for each repository instance.
            _queueItemSummaryCache = new ConcurrentList<QueueItemSummary>();
            Logger.LogExit();
        }

        /// <summary>
        /// The insert task is returned without being awaited, so LogExit is written before the work
        /// finishes and failures reach only the caller that awaits it.
        /// </summary>
        public Task Append(QueueItem queueItem, string errorMessage)
        {
            Logger.LogEntry();
            Logger.LogIncomingValues(new { queueItem, errorMessage });
            var task = PerformActionOnOpenConnection((connection) =>
            {
                return InsertQueueItem(connection, queueItem, errorMessage);
            });
            Logger.LogExit();
            return task;
        }

        public async Task<QueueItem?> GetNextReadyQueueItem()
        {
            Logger.LogEntry();
            // Returns null when no Ready row exists.
            var result = await PerformActionOnOpenConnection(GetNextQueueItemForProcessing);

            // Attachments load in a separate call after the claim, so the status row is already
            // Processing even if this step throws.
            result = await MapAttachmentsToQueueItem(result);

            Logger.LogOutgoingValues(new { result });
            Logger.LogExit();
            return result;
        }

        /// <summary>
        /// queueItem must carry the ProcessingId set by GetNextReadyQueueItem; with a null
        /// ProcessingId the WHERE matches no row.
        /// </summary>
        public async Task SetErrorStatusMessage(QueueItem queueItem, string statusMessage)
        {
            Logger.LogEntry();
            Logger.LogIncomingValues(new { queueItem, statusMessage } );
            await PerformActionOnOpenConnection((connection) => 
            {
                return connection.ExecuteAsync(_sqlToSetStatusMessageOnError,
                    new { Status = QueueStatus.Error, StatusMessage = statusMessage, Id = queueItem.ProcessingId });
            });
            Logger.LogExit();
        }

        /// <summary>
        /// Any failure is logged and turned into an empty list, so CleanupOlderThan then removes no
        /// folders.
        /// </summary>
        private async Task<IEnumerable<Guid>> TryDeleteOlderThan(DateTime dateToDeleteBefore)
        {
            try
            {
                return await PerformActionOnOpenConnection(async (connection) =>
                {
                    return await connection.QueryAsync<Guid>(_sqlToDeleteOlderThan, new { OlderThanDate = dateToDeleteBefore });
                });
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, ex.Message);
            }
            return Enumerable.Empty<Guid>();
        }

        public async Task SetSuccessResults(QueueItem queueItem, string statusMessage, int issueNbr)
        {
            Logger.LogEntry();
            Logger.LogIncomingValues(new { queueItem, statusMessage, issueNbr });
            await PerformActionOnOpenConnection((connection) => 
            {
                return connection.ExecuteAsync(_sqlToSetStatusMessageOnSuccess,
                    new { Status = QueueStatus.Success, StatusMessage = statusMessage, issueNbr, Id = queueItem.ProcessingId });
            });
            Logger.LogExit();
        }

        /// <summary>
        /// A message can have several status rows in the view, so grouping by
        /// IncomingMessageQueueId and taking MIN of each column yields one summary per message with
        /// its earliest TimeAdded.
        /// </summary>
        public async Task<IEnumerable<QueueItemSummary>> GetQueueItemSummary()
        {
            return await _queueItemSummaryCache.GetOrPopulate(() =>
            {
                return PerformActionOnOpenConnection((connection) =>
                {
                    return connection.QueryAsync<QueueItemSummary>(
                    $@"SELECT MIN(Author) AS Author, MIN(TimeAdded) AS TimeAdded, MIN(SourceSpecificConfigurationId) As SourceSpecificConfigurationId
                    FROM vwIncomingMessageQueueAndStatus 
                    GROUP BY IncomingMessageQueueId");
                });
            });
        }


        /// <summary>
        /// Returns the item unchanged when it is null, has no ProcessingId, or has no attachment
        /// rows; otherwise returns a copy carrying the loaded attachments.
        /// </summary>
        private async Task<QueueItem?> MapAttachmentsToQueueItem(QueueItem? queueItem)
        {
            if (queueItem?.ProcessingId is not null)
            {
                var attachments = await GetAttachmentsForMessage(queueItem.ProcessingId.Value);
                if (attachments.Any())
                {
                    queueItem = queueItem.CloneWith(newAttachments: attachments);
                }
            }

            return queueItem;
        }

        private async Task<List<Attachment>> GetAttachmentsForMessage(Guid messageId)
        {
            Logger.LogEntry();

            var result = (await PerformActionOnOpenConnection((connection) =>
            {
                return GetAttachmentsThatCorrespondToMessage(connection, messageId);
            }))
            .ToList();

            Logger.LogOutgoingValues(new { result });
            Logger.LogExit();

            return result;
        }

        /// <summary>
        /// The message row comes first because its id keys everything else. The status row is
        /// written last, so a Ready row that GetNextReadyQueueItem could claim appears only after
        /// the CC and attachment rows exist.
        /// </summary>
        private async Task InsertQueueItem(IDbConnection connection, QueueItem queueItem, string errorMessage)
        {
            var queueItemId = await InsertInitialQueueItem(connection, queueItem);
            await AddCcAddressesToQueueItem(connection, queueItemId, queueItem.CcEmailAddresses);
            await AddAttachmentsToQueue(connection, queueItem, queueItemId);
            var initialTime = await connection.QuerySingleAsync<DateTime>(_sqlToInsertStatusMessage,
             new
             {
                 Status = string.IsNullOrEmpty(errorMessage) ? QueueStatus.Ready : QueueStatus.Error,
                 StatusMessage = errorMessage,
                 Id = queueItemId
             });
            // initialTime is the TimeAdded the server put on the status row, not the local clock.
            _queueItemSummaryCache.Add(new(queueItem.Author, initialTime, queueItem.SourceSpecificConfigurationId));
        }

        /// <summary>
        /// Yields Untitled_0.txt, then Untitled_1.txt and so on, incrementing after building the
        /// name.
        /// </summary>
        private string GetNameForUntitledAttachment()
        {
            var untitledAttachmentName = $"Untitled_{_untitledAttachmentIndex}.txt";
            _untitledAttachmentIndex++;
            return untitledAttachmentName;
        }

        /// <summary>
        /// Dapper runs the insert once per attachment, and an empty list inserts nothing. A null
        /// Name is replaced only in the inserted row; SaveAttachments receives
        /// queueItem.Attachments as given. Files are written after the rows.
        /// </summary>
        private async Task AddAttachmentsToQueue(IDbConnection connection, QueueItem queueItem, Guid queueItemId)
        {
            await connection.ExecuteAsync(
                    "INSERT INTO IncomingMessageQueueAttachments (Id, IncomingMessageQueueId, Name, FileSize) VALUES(@Id, @IncomingMessageQueueId, @Name, @FileSize)",
                    queueItem.Attachments.Select(a => new
                    {
                        Name = a.Name ?? GetNameForUntitledAttachment(),
                        a.FileSize,
                        a.Id,
                        IncomingMessageQueueId = queueItemId
                    })
                );
            _fileSystemInteractor.SaveAttachments(queueItemId, queueItem.Attachments);
        }

        private static async Task<Guid> InsertInitialQueueItem(IDbConnection connection, QueueItem queueItem)
        {
            // Text goes into the Content and Subject columns and the Ex columns get empty strings.
            // On read, a subject "Hi" arrives as SubjectLegacy "Hi" with Subject "", which
            // GetNextQueueItemForProcessing then swaps back.
            return await connection.QuerySingleAsync<Guid>(_insertNewMessageQuery, new
            {
                queueItem.SourceSpecificConfigurationId,
                ContentEx = "",
                queueItem.Content,
                queueItem.IsHtmlContent,
                SubjectEx = "",
                queueItem.Subject,
                queueItem.Author,
                queueItem.AuthorName
            });
        }

        private static async Task AddCcAddressesToQueueItem(IDbConnection connection, Guid queueItemId, IEnumerable<QueueItem.CcEmailAddress> ccAddresses)
        {
            // One parameter object per CC; an empty sequence inserts no rows.
            var ccInsertParams = ccAddresses.Select(ccAddress =>
                new { messageId = queueItemId, ccAddress = ccAddress.Address, ccName = ccAddress.Name });

            await connection.ExecuteAsync(_insertNewCcAddressQuery, ccInsertParams);
        }

        private async Task<QueueItem?> GetNextQueueItemForProcessing(IDbConnection connection)
        {
            QueueItem? result = null;
            var parameters = new
            {
                ReadyStatus = QueueStatus.Ready,
                ProcessingStatus = QueueStatus.Processing
            };
            // The claim runs inside a transaction from the transaction manager.
            QueueItemQueried? queriedResult = await _transactionManager.PerformActionInTransactionAsync(() =>
            {
                return connection.QuerySingleOrDefaultAsync<QueueItemQueried>(_markAsProcessingAndSelectMessagesQuery, parameters);
            });

            // A null here means no Ready row was available, and null is returned.
            if (queriedResult is not null)
            {
                var queueItemParameters = new
                {
                    Id = queriedResult.ProcessingId
                };

                // CCs are looked up by the claimed status row id, not by the message id.
                var ccEmailAddresses = await _transactionManager.PerformActionInTransactionAsync(() =>
                {
                    return connection.QueryAsync<QueueItem.CcEmailAddress>(_sqlToSelectCcUsersForQueueItem, queueItemParameters);
                });

                // If either legacy column is non-empty, both legacy values replace Content and
                // Subject. For example, ContentLegacy "body" with SubjectLegacy "" gives Content
                // "body" and Subject "". Otherwise the Ex-based values stay and only the CC list
                // is added.
                result = !string.IsNullOrEmpty(queriedResult.ContentLegacy) || !string.IsNullOrEmpty(queriedResult.SubjectLegacy) ?
                    queriedResult.CloneWith(
                        newContent: queriedResult.ContentLegacy,
                        newSubject: queriedResult.SubjectLegacy,
                        newCcEmailAddresses: ccEmailAddresses.ToList())
                    : queriedResult.CloneWith(
                        newCcEmailAddresses: ccEmailAddresses.ToList());
            }

            return result;
        }

        private async Task<IEnumerable<Attachment>> GetAttachmentsThatCorrespondToMessage(IDbConnection connection, Guid messageId)
        {
            var attachmentQueryParamters = new
            {
                Id = messageId
            };

            // Materialised with ToList before leaving the transaction call.
            return (await _transactionManager.PerformActionInTransactionAsync(() =>
            {
                return connection.QueryAsync<Attachment>(_selectAttachmentsCorrespondingToMessage, attachmentQueryParamters);
            })).ToList();
        }

        public async Task CleanupOlderThan(DateTime cutoff)
        {
            Logger.LogEntry();
            Logger.LogIncomingValues(new { cutoff });

            var idsOfDeletedQueueItems = await TryDeleteOlderThan(cutoff);
            // Only ids of purged messages that had attachment rows arrive here.
            foreach (var itemId in idsOfDeletedQueueItems)
            {
                // Each folder is attempted on its own, so one failure does not stop the rest.
                TryRemoveAttachmentFilesFolder(itemId);
            }

            Logger.LogExit();
        }

        private void TryRemoveAttachmentFilesFolder(Guid itemId)
        {
            try
            {
                _fileSystemInteractor.RemoveAttachmentFilesFolder(itemId);
            }
            catch (Exception ex)
            {
                // Removal errors are logged and swallowed; the database rows are already gone at
                // this point.
                Logger.LogError(ex, ex.Message);
            }
        }
    }
}
