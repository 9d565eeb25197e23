/*
 * Reads and writes rows of the RecurringAttachments table with Dapper, keyed by attachment id or
 * by owning RecurringID. Besides get-by-id, insert and list-by-owner, it can check whether any row
 * still names a given stored file.
 */
using Dapper;
using Obverel.Domain.DataAccess.Models.Issues;
using Obverel.Domain.DataAccess.Repository.Interfaces;
using Obverel.Domain.Common.Globals;
using Microsoft.Extensions.Logging;
using System.Data;

namespace Obverel.Domain.DataAccess.Repository
{
    public class RecurringAttachmentRepository : DapperRepository, IAttachmentRepository<RecurringAttachment>
    {
        public RecurringAttachmentRepository(IDbConnection connection, ILogger<RecurringAttachmentRepository> logger) : base(connection, logger)
        {
        }

        /// <summary>
        /// QuerySingleAsync throws when zero rows or more than one row match the id.
        /// </summary>
        public Task<RecurringAttachment> GetAttachmentByID(int attachmentId)
        {
            const string sqlToPullAttachmentByID =
                "SELECT * " +
                "FROM [dbo].[RecurringAttachments] " +
                "WHERE [AttachmentID] = @AttachmentId";

            return _connection.QuerySingleAsync<RecurringAttachment>(sqlToPullAttachmentByID, new { AttachmentId = attachmentId });
        }

        /// <summary>
        /// Parameters bind by name to the attachment's properties; ModifiedBy is written along with
        /// the creation fields. AttachmentID is not in the column list, so the insert never writes
        /// it.
        /// </summary>
        public Task InsertAndSaveAsync(RecurringAttachment attachment)
        {
            const string sqlToInsert =
                "INSERT INTO [dbo].[RecurringAttachments] (RecurringID, FileName, OrigFileName, CreatedBy, CreatedDate, ModifiedBy, FileSize) " +
                "VALUES (@RecurringID, @FileName, @OrigFileName, @CreatedBy, @CreatedDate, @ModifiedBy, @FileSize) ";

           return _connection.ExecuteAsync(sqlToInsert, attachment);
        }

        /// <summary>
        /// A recurring item with no attachments yields an empty sequence.
        /// </summary>
        public Task<IEnumerable<RecurringAttachment>> GetAttachmentsByEntityId(int recurringId)
        {
            const string sqlToPullAttachments =
                "SELECT * " +
                "FROM [dbo].[RecurringAttachments] " +
                "WHERE [RecurringID] = @RecurringID";

            return _connection.QueryAsync<RecurringAttachment>(sqlToPullAttachments, new { RecurringID = recurringId });
        }

        /// <summary>
        /// EXISTS stops at the first row with that FileName. The CAST to BIT gives one scalar,
        /// which Dapper converts to Boolean. Any matching row counts; no attachment or recurring id
        /// is excluded.
        /// </summary>
        public Task<Boolean> IsSharedAttachmentFileReferenced(string fileName)
        {
            const string sqlToFindOtherReferences =
                @"SELECT
                CAST(CASE
                    WHEN EXISTS (SELECT * FROM [RecurringAttachments] WHERE FileName = @filename) THEN 1
                    ELSE 0
                END AS [BIT]) AS DoesExist";

            return _connection.ExecuteScalarAsync<Boolean>(sqlToFindOtherReferences, new { filename = fileName });
        }

        public async Task<Boolean> IsUnauthenticatedLinkAvailable(int attachmentId, DateTime linkCutoff)
        {
            return false;
        }
    }
}
