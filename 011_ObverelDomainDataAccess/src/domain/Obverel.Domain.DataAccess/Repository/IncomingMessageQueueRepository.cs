/*
 * Queries the incoming message queue through two views. The latest-status view serves the
 * filtered, paged list and its total count, and the all-statuses view serves one item's status
 * history. Filter values always travel as parameters. Only the sort column and the sort direction
 * are formatted into the SQL text: the column comes from a fixed map in Translate, and the
 * direction is screened by IsValidSortDirection. Rows from both list queries pass through
 * MapFromDatabase. A retry is requested by inserting a new status row inside a TransactionManager
 * transaction.
 */
using Dapper;
using Obverel.Domain.DataAccess.Infrastructure.Interfaces;
using Obverel.Domain.DataAccess.Models;
using Obverel.Domain.Models;
using Obverel.Domain.Transactions;
using Microsoft.Extensions.Logging;
using System.Data;
using static Obverel.Domain.Encoding.LegacyEncoding;

namespace Obverel.Domain.DataAccess.Repository
{
    public class IncomingMessageQueueRepository(
        IDbConnection connection,
        ILogger<IncomingMessageQueueRepository> logger
    ) : DapperRepository(connection, logger),
        IIncomingMessageQueueRepository
    {
        /// <summary>
        /// Adds a status row with the server's current time, no processed time and status 2.
        /// </summary>
        private const string _sqlToInsertRetry =
            @"
            INSERT INTO IncomingMessageQueueProcessStatus 
                (IncomingMessageQueueId, TimeAdded, TimeProcessed, Status) 
                VALUES (@id, GETDATE(), NULL, 2)
        ";
        private const string _sqlToGetAttachments =
            "SELECT IncomingMessageQueueId AS QueueItemId, Name AS AttachmentName FROM IncomingMessageQueueAttachments WHERE IncomingMessageQueueId IN @ids";
        /// <summary>
        /// The placeholders {0} and {1} take the sort expression and the direction. OFFSET skips
        /// PageSize*(Page-1) rows, so Page 3 with PageSize 20 skips 40 rows and returns rows 41 to
        /// 60. A page below 1 makes the offset negative, which SQL Server rejects.
        /// </summary>
        private const string _sqlToRetrieveStatusRecordsForQueueItem =
            @"
            SELECT
                [imqals].[TimeAdded] AS timeAdded,
                [imqals].[TimeProcessed] AS timeProcessed,
                [imqals].[Status],
                [imqals].[StatusMessage],
                [imqals].[IssueNbr] AS issueNumber
            FROM [vwIncomingMessageQueueAndStatus] [imqals]
            WHERE 
                IncomingMessageQueueId = @Id
                ORDER BY {0} {1}
                OFFSET @PageSize * (@Page - 1) ROWS
                FETCH NEXT @PageSize ROWS ONLY
        ";
        /// <summary>
        /// Each condition is bypassed when its parameter is null or empty, so an all-empty filter
        /// matches every row. Text fields match as substrings. Each end date adds one day and
        /// compares with "&lt;", so an end of midnight on day D still includes all of day D.
        /// Subject matches either subject column, and Attachments matches any attachment name
        /// through the subquery.
        /// </summary>
        private const string _sqlFilterConditions =
            @"
                (ISNULL(@AccountId,'') = '' OR imqals.AccountId LIKE '%' + @AccountId +'%') AND
                (ISNULL(@TimeAddedStart, '') = '' OR imqals.TimeAdded >= @TimeAddedStart) AND
                (ISNULL(@TimeAddedEnd, '') = '' OR imqals.TimeAdded < DATEADD(DAY, 1, @TimeAddedEnd)) AND
                (ISNULL(@TimeProcessedStart, '') = '' OR imqals.TimeProcessed >= @TimeProcessedStart) AND
                (ISNULL(@TimeProcessedEnd, '') = '' OR imqals.TimeProcessed < DATEADD(DAY, 1, @TimeProcessedEnd)) AND
                (ISNULL(@ReceivedFrom, '') = '' OR imqals.Author LIKE '%' + @ReceivedFrom +'%') AND
                (ISNULL(@StatusType, '') = '' OR imqals.Status = @StatusType) AND
                (ISNULL(@StatusMessage, '') = '' OR imqals.StatusMessage LIKE '%' + @StatusMessage + '%') AND
                (ISNULL(@Subject, '') = '' OR imqals.Subject LIKE '%' + @Subject + '%' OR imqals.SubjectEx LIKE '%' + @Subject + '%') AND
                (ISNULL(@Attachments, '') = '' OR imqals.IncomingMessageQueueId IN ( SELECT IncomingMessageQueueId FROM IncomingMessageQueueAttachments WHERE Name LIKE '%' + @Attachments + '%'))
        ";
        /// <summary>
        /// Interpolated at compile time so that the filter block is inlined. The doubled braces
        /// become {0} and {1} for the later string.Format. The two subject columns come back as
        /// SubjectLegacy and Subject so that MapFromDatabase can choose between them.
        /// </summary>
        private const string _sqlToRetrieveFilteredIncomingMessageQueueItems =
            $@"
            SELECT 
                [imqals].[IncomingMessageQueueId] AS Id,
                [imqals].[StatusCount],
                [imqals].[TimeAdded],
                [imqals].[Subject] AS SubjectLegacy,
                [imqals].[SubjectEx] AS Subject,
                [imqals].[Author] AS ReceivedFrom,
                [imqals].[AccountId],
                [imqals].[TimeProcessed],
                [imqals].[Status],
                [imqals].[StatusMessage],
                [imqals].[IssueNbr] AS IssueNumber,
                [imqals].[AttachmentCount] AS AttachmentCount
            FROM [vwIncomingMessageQueueAndLatestStatus] [imqals]
            WHERE
            {_sqlFilterConditions}
                ORDER BY {{0}} {{1}}
                OFFSET @PageSize * (@Page - 1) ROWS
                FETCH NEXT @PageSize ROWS ONLY
        ";

        /// <summary>
        /// Shares the filter block with the list query so that the count agrees with the paged
        /// rows. It has no ordering or paging.
        /// </summary>
        private const string _sqlToCountFilteredIncomingMessageQueueItems =
            $@"
            SELECT COUNT(*)
            FROM [vwIncomingMessageQueueAndLatestStatus] [imqals]
            WHERE 
            {_sqlFilterConditions}";

        /// <summary>
        /// Counts every status row for one item, the same set that GetQueueItemHistory pages
        /// through.
        /// </summary>
        private const string _sqlToCountStatusesForQueueItem =
            @"SELECT COUNT(*) FROM [vwIncomingMessageQueueAndStatus] WHERE [IncomingMessageQueueId] = @Id";

        public async Task<IEnumerable<QueueItemAttachment>> GetAttachmentsForQueueItem(Guid[] ids)
        {
            // Returns flat pairs of queue id and attachment name, one per attachment, across all
            // requested items.
            return await ExecuteQuery<QueueItemAttachment>(
                _sqlToGetAttachments,
                new { ids },
                commandType: CommandType.Text
            );
        }

        //Note that IncomingMessageQueueAndStatus is not a necessary rename, however forcing it to a new model adds some additional overhead, potentially opening up to issues if mistakes are made
        //Keeping this since the model closely aligns with the underlying database object
        public async Task<IncomingMessageQueueAndStatus?> GetQueueItemContent(Guid id)
        {
            // The left join keeps the item even when no mailbox parameters row matches its
            // SourceSpecificConfigurationId; in that case AccountId is null. The result is null
            // when no item has the id. Unlike the list queries, this row is not passed through
            // MapFromDatabase.
            var queryData = Compile(
                new SqlKata.Query("IncomingMessageQueue as imq")
                    .Select(
                        "imq.Id as Id",
                        "imq.Author as ReceivedFrom",
                        "imq.Subject as SubjectLegacy",
                        "imq.SubjectEx as Subject",
                        "imp.UserID as AccountId"
                    )
                    .LeftJoin(
                        "IEM_MailboxParameters as imp",
                        "imp.MailboxID",
                        "imq.SourceSpecificConfigurationId"
                    )
                    .Where("imq.Id", id)
            );
            return await QueryFirstOrDefaultAsync<IncomingMessageQueueAndStatus>(
                queryData.Sql,
                queryData.NamedBindings,
                commandType: CommandType.Text
            );
        }

        public async Task<long> GetCount(QueueLogFilteringData queueLogFilteringData)
        {
            // The whole filter object is bound, so Dapper supplies its properties as the named
            // parameters used by the filter block.
            ArgumentNullException.ThrowIfNull(queueLogFilteringData);

            return await ExecuteScalar<long>(
                _sqlToCountFilteredIncomingMessageQueueItems,
                queueLogFilteringData,
                commandType: CommandType.Text
            );
        }

        public async Task<long> GetCountForSpecificItem(Guid? id)
        {
            // Rejects a null id so that the count always applies to one item.
            ArgumentNullException.ThrowIfNull(id);

            return await ExecuteScalar<long>(
                _sqlToCountStatusesForQueueItem,
                new { id },
                commandType: CommandType.Text
            );
        }

        public async Task<bool> AddRetryForQueueItem(string id)
        {
            var success = true;
            var transactionManager = new TransactionManager();
            try
            {
                await transactionManager.PerformActionInTransactionAsync(async () =>
                {
                    await ExecuteNonQuery(_sqlToInsertRetry, new { id }, commandType: CommandType.Text);
                });
            }
            catch
            {
                success = false;
            }
            return success;
        }

        public async Task<IEnumerable<IncomingMessageQueueAndStatus>> GetFilteredQueueItems(
            int page,
            int pageSize,
            QueueLogFilteringData queueLogFilteringData,
            SortingData sortingData
        )
        {
            // Only the filter object must be present; missing sort data falls back to defaults,
            // and a null SortOn means date received.
            ArgumentNullException.ThrowIfNull(queueLogFilteringData);
            sortingData ??= new SortingData();

            // The direction is written into the SQL text, so any value other than ASC, DESC or the
            // Descending constant is replaced before formatting.
            if (!IsValidSortDirection(sortingData.SortDirection))
            {
                sortingData.SortDirection = SortDirections.Descending;
            }

            // Select is lazy, so MapFromDatabase runs when the caller enumerates the result, not
            // here.
            var command = (
                await ExecuteQuery<IncomingMessageQueueAndStatus>(
                    string.Format(
                        _sqlToRetrieveFilteredIncomingMessageQueueItems,
                        Translate(
                            sortingData.SortOn ?? ViewSortingValue.DateReceived
                        ),
                        sortingData.SortDirection
                    ),
                    new
                    {
                        queueLogFilteringData.AccountId,
                        queueLogFilteringData.TimeAddedStart,
                        queueLogFilteringData.TimeAddedEnd,
                        queueLogFilteringData.TimeProcessedStart,
                        queueLogFilteringData.TimeProcessedEnd,
                        queueLogFilteringData.ReceivedFrom,
                        queueLogFilteringData.StatusType,
                        queueLogFilteringData.StatusMessage,
                        queueLogFilteringData.Subject,
                        queueLogFilteringData.Attachments,
                        page,
                        pageSize,
                    },
                    commandType: CommandType.Text
                )
            ).Select(MapFromDatabase);

            return command;
        }

        public async Task<IEnumerable<IncomingMessageQueueAndStatus>> GetQueueItemHistory(
            int page,
            int pageSize,
            SortingData sortingData,
            Guid id
        )
        {
            // Uses the same sort handling as the filtered list, but pages the per-status view for
            // a single item with Id, Page and PageSize as parameters.
            sortingData ??= new SortingData();

            if (!IsValidSortDirection(sortingData.SortDirection))
            {
                sortingData.SortDirection = SortDirections.Descending;
            }

            var command = (
                await _connection.QueryAsync<IncomingMessageQueueAndStatus>(
                    string.Format(
                        _sqlToRetrieveStatusRecordsForQueueItem,
                        Translate(
                            sortingData.SortOn ?? ViewSortingValue.DateReceived
                        ),
                        sortingData.SortDirection
                    ),
                    new
                    {
                        Id = id,
                        Page = page,
                        PageSize = pageSize,
                    }
                )
            ).Select(MapFromDatabase);

            return command;
        }

        private static bool IsValidSortDirection(string? sortDirection)
        {
            // Trims and ignores case, so " asc " passes, while null and any other word fail.
            var trimmed = sortDirection?.Trim();
            return string.Equals(trimmed, "ASC", StringComparison.OrdinalIgnoreCase)
                || string.Equals(trimmed, "DESC", StringComparison.OrdinalIgnoreCase)
                || string.Equals(trimmed, SortDirections.Descending, StringComparison.OrdinalIgnoreCase);
        }

        private static IncomingMessageQueueAndStatus MapFromDatabase(
            IncomingMessageQueueAndStatus unEncoded
        )
        {
            // Prefers the legacy subject whenever it is non-empty and otherwise uses SubjectEx.
            // For example, a legacy value of "" with SubjectEx "Re: x" gives "Re: x". The status
            // message goes through HtmlOnlyEncoder.Decode, and every other field is copied
            // unchanged.
            var hasLegacySubject = !string.IsNullOrEmpty(unEncoded.SubjectLegacy);

            return new IncomingMessageQueueAndStatus
            {
                Id = unEncoded.Id,
                StatusCount = unEncoded.StatusCount,
                TimeAdded = unEncoded.TimeAdded,
                Subject = hasLegacySubject ? unEncoded.SubjectLegacy : unEncoded.Subject,
                ReceivedFrom = unEncoded.ReceivedFrom,
                AccountId = unEncoded.AccountId,
                TimeProcessed = unEncoded.TimeProcessed,
                Status = unEncoded.Status,
                StatusMessage = HtmlOnlyEncoder.Decode(unEncoded.StatusMessage),
                IssueNumber = unEncoded.IssueNumber,
                AttachmentCount = unEncoded.AttachmentCount,
            };
        }

        private static string Translate(ViewSortingValue sortValue)
        {
            // Only these fixed expressions can reach the ORDER BY clause; any unlisted value sorts
            // by date received.
            return sortValue switch
            {
                ViewSortingValue.Subject => SqlQueueLogColumnSortingValue.Subject,
                ViewSortingValue.DateReceived => SqlQueueLogColumnSortingValue.DateReceived,
                ViewSortingValue.AccountId => SqlQueueLogColumnSortingValue.AccountId,
                ViewSortingValue.DateProcessed => SqlQueueLogColumnSortingValue.DateProcessed,
                ViewSortingValue.Attachments => SqlQueueLogColumnSortingValue.AttachmentCount,
                ViewSortingValue.ReceivedFrom => SqlQueueLogColumnSortingValue.ReceivedFrom,
                ViewSortingValue.Status => SqlQueueLogColumnSortingValue.Status,
                ViewSortingValue.History => SqlQueueLogColumnSortingValue.History,
                _ => SqlQueueLogColumnSortingValue.DateReceived,
            };
        }

        private static class SqlQueueLogColumnSortingValue
        {
            /// <summary>
            /// Subject sorts on the two subject columns joined together, and History sorts on the
            /// number of status rows.
            /// </summary>
            public static string Subject = "([imqals].[Subject] + [imqals].[SubjectEx])";
            public static string AccountId = "[imqals].[AccountId]";
            public static string DateProcessed = "[imqals].[TimeProcessed]";
            public static string DateReceived = "[imqals].[TimeAdded]";
            public static string AttachmentCount = "[imqals].[AttachmentCount]";
            public static string ReceivedFrom = "[imqals].[Author]";
            public static string Status = "[imqals].[Status]";
            public static string History = "[imqals].[StatusCount]";
        }
    }
}
